/*
 * Places the child text mesh once, at start, near a chosen side and edge of an orthographic
 * camera's view. Each axis is inset from the edge by a percentage of the half extent. Horizontally
 * it also moves inward by text length times spacing, and at the top it moves down by the border's
 * y scale.
 */
using UnityEngine;

public class PositionCorrectly : MonoBehaviour {


	public float screenWidth;
	public float screenHeight;

	public float percentageWantedY;
	public float percentageWantedX;

	public bool toRight;
	public bool toTop;

	private tk2dTextMesh m_TextMesh;

	public Camera currentCamera;

	public float spacing;
	
	public FourVertexGradient screenBorderX;
	public FourVertexGradient screenBorderY;
		
	void Start () {

		// orthographicSize is half the view height, so both values are half extents from the
		// centre, and they overwrite any set values.
		screenWidth = currentCamera.orthographicSize * currentCamera.aspect;
		screenHeight = currentCamera.orthographicSize;

		float insetY = (screenHeight / 100) * percentageWantedY;
		float insetX = (screenWidth / 100) * percentageWantedX;

		if (toRight) {
			// For example, size 540 and aspect 16/9 give width 960, and 5 percent gives insetX 48.
			// A four-character text with spacing 10 then lands at 960 - 48 - 40 = 872.
			cachedTextMesh.cachedTransform.localPosition = new Vector3(screenWidth - insetX - (cachedTextMesh.text.Length * spacing), cachedTextMesh.cachedTransform.localPosition.y, cachedTextMesh.cachedTransform.localPosition.z);
		} else {
			cachedTextMesh.cachedTransform.localPosition = new Vector3(-(screenWidth - insetX) + (cachedTextMesh.text.Length * spacing), cachedTextMesh.cachedTransform.localPosition.y, cachedTextMesh.cachedTransform.localPosition.z);
		}
		
		
		if (toTop) {
			cachedTextMesh.cachedTransform.localPosition = new Vector3(cachedTextMesh.cachedTransform.localPosition.x, screenHeight - insetY - screenBorderY.cachedTransform.localScale.y, cachedTextMesh.cachedTransform.localPosition.z);			
		} else {
			cachedTextMesh.cachedTransform.localPosition = new Vector3(cachedTextMesh.cachedTransform.localPosition.x, -(screenHeight - insetY), cachedTextMesh.cachedTransform.localPosition.z);
		}
	}
	
	public tk2dTextMesh cachedTextMesh 
	{
		get 
		{
			if (m_TextMesh == null)
			{
				m_TextMesh = GetComponentInChildren<tk2dTextMesh>();
			}
			return m_TextMesh;
		}
	}
}
