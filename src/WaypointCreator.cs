/*
 * Positions, rotates and sizes a waypoint trigger inside a track piece according to that piece's
 * track type, then labels it with part of its own object name. Start calls SetWaypoint, which
 * reads the type from a TrackPositioning on the grandparent sprite, or falls back to Corner when
 * there is none. Both cached properties look up their component on first use and reuse it after
 * that.
 */
using UnityEngine;

public class WaypointCreator : MonoBehaviour {
	
	private tk2dSprite m_TrackSprite;
	private BoxCollider m_Collider;
	
	public tk2dSprite waypointSprite;
	public tk2dTextMesh waypointNumber;
	
	public TrackType trackType;
	
	// Use this for initialization
	void Start () {
		SetWaypoint();
	}
	
	public void SetWaypoint(){
		if (cachedTrackSprite.cachedTransform.GetComponent<TrackPositioning>() == null)
		{
			trackType = TrackType.Corner;
			Debug.Log("Couldnt find track pos");
		}else{
			TrackPositioning trackPosition = cachedTrackSprite.cachedTransform.GetComponent<TrackPositioning>();
			trackType = trackPosition.trackType;
		}
		
		// Cross, ThinCross and QuarterTrack have no case, so for those types the transform and
		// collider keep their current values.
		switch (trackType)
		{
		case TrackType.Corner:
		case TrackType.ThinCorner:
			transform.localPosition = new Vector3(120, -120, -1);
			transform.localEulerAngles = new Vector3(0, 0, 45);
			cachedCollider.size = new Vector3(10, 1000, 10);
			break;
		case TrackType.Straight:
		case TrackType.ThinStraight:
		case TrackType.Open:
			transform.localPosition = new Vector3(0, 0, -1);
			transform.localEulerAngles = new Vector3(0, 0, 90);
			cachedCollider.size = new Vector3(10, 1000, 10);
			break;
		case TrackType.Diagonal:
		case TrackType.ThinDiagonal:
			transform.localPosition = new Vector3(0,0,-1);
			transform.localEulerAngles = new Vector3(0, 0, 45);
			cachedCollider.size = new Vector3(10, 1000, 10);
			break;
		case TrackType.DiagonalStraight:
		case TrackType.ThinDiagonalStraight:
			transform.localPosition = new Vector3(0,0,-1);
			transform.localEulerAngles = new Vector3(0,0,90);
			cachedCollider.size = new Vector3(10, 1000, 10);
			break;
		case TrackType.Funnel:
			transform.localPosition = new Vector3(0, 0, -1);
			transform.localEulerAngles = new Vector3(0,0,90);
			// Funnel is the only case with a collider length of 600; every other case uses 1000.
			cachedCollider.size = new Vector3(10, 600, 10);
			break;
		case TrackType.ThinFunnel:
			transform.localPosition = new Vector3(0, 0, -1);
			transform.localEulerAngles = new Vector3(0, 0, 0);
			cachedCollider.size = new Vector3(10, 1000, 10);
			break;
		case TrackType.Y:
		case TrackType.TJunction:
		case TrackType.ThinTJunction:
			transform.localPosition = new Vector3(0, -175, -1);
			transform.localEulerAngles = new Vector3(0, 0, 90);
			cachedCollider.size = new Vector3(10, 1000, 10);
			break;
		case TrackType.HalfTrack:
			transform.localPosition = new Vector3(150, -150, -1);
			transform.localEulerAngles = new Vector3(0, 0, 225);
			cachedCollider.size = new Vector3(10, 1000, 10);
			break;
			
		}
		
		cachedCollider.isTrigger = true;
		// This chained assignment clears both enabled and isTrigger on the waypoint sprite's own
		// collider. That leaves this object's box collider, set as a trigger just above, doing the
		// detection.
		waypointSprite.cachedCollider.isTrigger = waypointSprite.cachedCollider.enabled = false;
		
		// Keeps the name from index 15 onward, so a name shorter than 15 characters throws; a
		// 17-character name yields its last two characters.
		waypointNumber.text = transform.name.Substring(15);
		waypointNumber.Commit();
	}
	
	public tk2dSprite cachedTrackSprite{
		get{
			if(m_TrackSprite == null){
				// Assumes the waypoint sits two levels under the track sprite; with no grandparent
				// this throws.
				m_TrackSprite = transform.parent.parent.GetComponent<tk2dSprite>();
			}
			return m_TrackSprite;
		}
	}
	
	public BoxCollider cachedCollider{
		get{
			if(m_Collider == null){
				m_Collider = transform.GetComponent<BoxCollider>();
			}
			return m_Collider;
		}
	}
	
}
