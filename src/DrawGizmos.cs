/*
 * Draws radius-1 wire spheres at each active transform in this hierarchy and a radius-100 one
 * here.
 */
using UnityEngine;

public class DrawGizmos : MonoBehaviour 
{
	void OnDrawGizmos()
	{
		Transform[] gizmoTransforms = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform t in gizmoTransforms) {
			Gizmos.DrawWireSphere(t.position, 1f);
		}
		Gizmos.DrawWireSphere(transform.position, 100f);
	}
}
