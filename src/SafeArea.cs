/*
 * Measures the main orthographic camera's half-width and half-height in world units on Start, then
 * takes percentageX and percentageY of each as margins.
 */
using UnityEngine;

public class SafeArea : MonoBehaviour
{
	public float screenWidth;
	public float screenHeight;
	public float percentageX;
	public float percentageY;

	public float tenpercentX;
	public float tenpercentY;

	void Start ()
	{
		screenWidth = Camera.mainCamera.orthographicSize * Camera.mainCamera.aspect;
		screenHeight = Camera.mainCamera.orthographicSize;
		
		tenpercentX = (screenWidth / 100) * percentageX;
		tenpercentY = (screenHeight / 100) * percentageY;
	}
}
