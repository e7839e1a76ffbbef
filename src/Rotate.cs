using UnityEngine;

/// <summary>
/// Menu background animator: spins its transform while enabled. The menu switches it off before
/// it leaves the scene.
/// </summary>
public class Rotate : MonoBehaviour
{
	// Degrees per second around each local axis.
	public Vector3 rotationSpeed = new Vector3(0f, 0f, 10f);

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
		cachedTransform.Rotate(rotationSpeed * Time.deltaTime);
	}
}
