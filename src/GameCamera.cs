/*
 * Eases the camera each frame so the target's position drifts toward the centre of the view, with
 * SmoothDamp carrying velocity between frames.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour {

	public Transform target;
	public Camera currentCamera;
	public float dampTime = 0.15f;
	private Vector3 velocity = Vector3.zero;
	
	void Start() {
		currentCamera = transform.GetComponent<Camera>();
	}
	
	void Update() 
	{
		if (target)
		{
			Vector3 point = currentCamera.WorldToViewportPoint(target.position);
			// Delta is the world offset from the view centre, taken at the target's own depth, to
			// the target.
			Vector3 delta = target.position - currentCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, point.z));
			Vector3 destination = transform.position + delta;
			transform.position = Vector3.SmoothDamp(transform.position, destination, ref velocity, dampTime);
		}
	}
}
