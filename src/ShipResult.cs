/*
 * Fills and shows one row of a results table. SetDetails writes position, name, time and points
 * into four text meshes and commits each one. ToggleRenderers shows or hides all four together.
 * Each mesh is looked up lazily and cached. The position text is on this object itself, and the
 * other three are on the nested children Name, Name/Time and Name/Time/Points.
 */
using UnityEngine;

public class ShipResult : MonoBehaviour
{
	private Transform m_Transform;
	
	private tk2dTextMesh m_Position;
	private tk2dTextMesh m_Name;
	private tk2dTextMesh m_Time;
	private tk2dTextMesh m_Points;
	
	public void SetDetails(int position, string playerName, float totalTime, int totalPoints)
	{
		cachedPositionText.text = position.ToString();
		cachedNameText.text = playerName;
		// Keeps two decimals, so 83.456 becomes "83.46".
		cachedTimeText.text = totalTime.ToString("0.00");
		cachedPointsText.text = totalPoints.ToString();
		
		// tk2dTextMesh text changes are not shown until Commit rebuilds the mesh.
		cachedPositionText.Commit();
		cachedNameText.Commit();
		cachedTimeText.Commit();
		cachedPointsText.Commit();
	}
	
	public void ToggleRenderers(bool on)
	{
		cachedPositionText.cachedRenderer.enabled = on;
		cachedNameText.cachedRenderer.enabled = on;
		cachedTimeText.cachedRenderer.enabled = on;
		cachedPointsText.cachedRenderer.enabled = on;
	}
	
	public Transform cachedTransform
	{
		get 
		{
			if (m_Transform == null)
			{
				m_Transform = transform;
			}
            return m_Transform;
		}
	}
	
	public tk2dTextMesh cachedPositionText
	{
		get 
		{
			if (m_Position == null)
			{
				m_Position = cachedTransform.GetComponent<tk2dTextMesh>();
			}
            return m_Position;
		}
	}
	
	public tk2dTextMesh cachedNameText
	{
		get 
		{
			if (m_Name == null)
			{
				// The lookup result is used directly, so a missing child throws here instead of
				// caching null.
				m_Name = cachedTransform.FindChild("Name").GetComponent<tk2dTextMesh>();
			}
            return m_Name;
		}
	}
	
	public tk2dTextMesh cachedTimeText
	{
		get 
		{
			if (m_Time == null)
			{
				m_Time = cachedTransform.FindChild("Name/Time").GetComponent<tk2dTextMesh>();
			}
            return m_Time;
		}
	}
	
	public tk2dTextMesh cachedPointsText
	{
		get 
		{
			if (m_Points == null)
			{
				m_Points = cachedTransform.FindChild("Name/Time/Points").GetComponent<tk2dTextMesh>();
			}
            return m_Points;
		}
	}
}
