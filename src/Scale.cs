using UnityEngine;

/// <summary>
/// Menu background animator: while enabled, its transform's scale swings from minScale to
/// maxScale and back, one way every duration seconds.
/// </summary>
public class Scale : MonoBehaviour
{
	public Vector3 minScale = new Vector3(1f, 1f, 1f);
	public Vector3 maxScale = new Vector3(1.1f, 1.1f, 1f);
	public float duration = 2f;

	float m_Time;
	Transform m_Transform;
	public Transform cachedTransform
	{
		get
		{
			if(m_Transform == null)
			{
				m_Transform = transform;
			}
			return m_Transform;
		}
	}

	void Update ()
	{
		if(duration <= 0f)
		{
			return;
		}
		m_Time += Time.deltaTime;
		float t = Mathf.PingPong(m_Time / duration, 1f);
		cachedTransform.localScale = Vector3.Lerp(minScale, maxScale, t);
	}
}
