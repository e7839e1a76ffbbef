/*
 * Holds one track choice on the selection screen, with lazy lookups of its name text, icon,
 * backing and button by child path.
 */
using UnityEngine;

public class TrackManager : MonoBehaviour 
{
	private tk2dTextMesh m_Name;
	public tk2dTextMesh cachedName
	{
		get
		{
			 // Only initialze if needed
			if (m_Name == null)
			{
				m_Name = transform.FindChild("Track/TrackName").GetComponent<tk2dTextMesh>();
			}
			return m_Name;
		}
	}
	
	
	private tk2dSprite m_Track;
	public tk2dSprite cachedTrack
	{
		get
		{
			 // Only initialze if needed
			if (m_Track == null)
			{
				m_Track = transform.FindChild("Track/Icon").GetComponent<tk2dSprite>();
			}
			return m_Track;
		}
	}
	
	private tk2dSprite m_Icon;
	
	private tk2dSprite m_Backing;
	public tk2dSprite cachedBacking
	{
		get
		{
			 // Only initialze if needed
			if (m_Backing == null)
			{
				m_Backing = transform.FindChild("Track/TrackBacking").GetComponent<tk2dSprite>();
			}
			return m_Backing;
		}
	}

	private tk2dButton m_Button;
	public tk2dButton cachedButton
	{
		get
		{
			 // Only initialze if needed
			if (m_Button == null)
			{
				m_Button = transform.GetComponent<tk2dButton>();
			}
			return m_Button;
		}
	}
	
	/// <summary>
	/// Shows or hides the name, backing and icon; the button's own renderer is always hidden. Every
	/// track except the one named "Hlix" has its backing set to the unhighlighted sprite.
	/// </summary>
	public void ToggleRenderers(bool on)
    {
        cachedName.cachedRenderer.enabled = cachedBacking.cachedRenderer.enabled = cachedTrack.cachedRenderer.enabled = on;
        cachedButton.cachedRenderer.enabled = false;
		if(cachedName.text != "Hlix"){
			cachedBacking.spriteId = cachedBacking.GetSpriteIdByName("ship-backing-lo");
		}
    }
}
