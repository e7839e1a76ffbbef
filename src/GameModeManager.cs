/*
 * Links a tk2d button to its text label for one game mode, caches both on first use, and toggles
 * the label's visibility.
 */
using UnityEngine;

public class GameModeManager : MonoBehaviour 
{
	tk2dTextMesh m_Name;
	tk2dButton m_Button;

	public GameModes gameMode;

	public tk2dButton cachedButton
	{
		get
		{
			if(m_Button == null)
			{
				m_Button = transform.GetComponent<tk2dButton>();
			}
			return m_Button;
		}
	}

	public tk2dTextMesh cachedName
	{
		get
		{
			if (m_Name == null)
			{
				// Expects a child named after the button's transform plus Text; for example, a
				// button named Play needs a child PlayText.
				m_Name = transform.FindChild(cachedButton.cachedTransform.name + "Text").GetComponent<tk2dTextMesh>();
			}
			return m_Name;
		}
	}
	
	public void ToggleRenderers(bool on)
	{
		cachedName.cachedRenderer.enabled = on;
		cachedButton.cachedRenderer.enabled = false;
	}
}
