/*
 * Each frame this casts a ray from the object along world forward, up to twice distanceOfRay, and
 * logs the result.
 */
using UnityEngine;

public class RaycastShooter : MonoBehaviour 
{
	private RaycastHit hitInfoMain;
	public float distanceOfRay = 10.0f;
	
	void Update () 
	{
		if (Physics.Raycast(transform.position, Vector3.forward, out hitInfoMain, distanceOfRay*2))
		{ 
			Debug.Log(hitInfoMain.transform.name + " Hit");
		}
		else
		{
			Debug.Log("NOthing there");
		}
	}
}
