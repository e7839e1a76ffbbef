/*
 * Places a start-line marker, made of a backing sprite and an arrow, on a track piece.
 * SetStartPoint reads the shape from the parent's TrackPositioning and sets a local offset and z
 * rotation for it. It can then move the marker to an ancestor four levels up, widens the backing
 * collider and disables this component. Without TrackPositioning it only logs the grandparent's
 * name, with the renderers already on.
 */
using UnityEngine;

public class StartCreator : MonoBehaviour 
{
	public tk2dSprite cachedTrackSprite { get { if(m_TrackSprite == null) {m_TrackSprite = transform.parent.GetComponent<tk2dSprite>();} return m_TrackSprite; } }
	private tk2dSprite m_TrackSprite;
	
	public tk2dSprite startBackingSprite;
	public tk2dSprite arrowSprite;

	public BoxCollider cachedCollider { get { if(m_Collider == null) {m_Collider = startBackingSprite.GetComponent<BoxCollider>();} return m_Collider; } }
	private BoxCollider m_Collider;
	
	public TrackType trackType;
	
	public void SetStartPoint(bool parented)
	{
		ToggleRenderers(true);
		TrackPositioning tmpStartPos = transform.parent.GetComponent<TrackPositioning>();
		if(tmpStartPos)
		{
			trackType = tmpStartPos.trackType;
			switch(trackType)
			{
				case TrackType.Corner:
				case TrackType.ThinCorner:
				{
					// Corner pieces shift the marker 135 units right and down with a 45° turn;
					// other shapes use their own offsets, e.g. 450 up for crosses.
					transform.localPosition = new Vector3(135, -135, -1);
					transform.localEulerAngles = new Vector3(0, 0, 45f);
					break;
				}
				case TrackType.Straight:
				case TrackType.ThinStraight:
				case TrackType.Open:
				{
					transform.localPosition = new Vector3(0, 0, -1);
					transform.localEulerAngles = new Vector3(0, 0, 90f);
					break;
				}
				case TrackType.Diagonal:
				case TrackType.ThinDiagonal:
				{
					transform.localPosition = new Vector3(0, 0, -1);
					transform.localEulerAngles = new Vector3(0, 0, 45f);
					break;
				}
				case TrackType.DiagonalStraight:
				case TrackType.ThinDiagonalStraight:
				{
					transform.localPosition = new Vector3(0, 0, -1);
					transform.localEulerAngles = new Vector3(0, 0, 70f);
					break;
				}
				case TrackType.Funnel:
				{
					transform.localPosition = new Vector3(0, 0, -1);
					transform.localEulerAngles = new Vector3(0, 0, 90f);
					break;
				}
				case TrackType.ThinFunnel:
				{
					transform.localPosition = new Vector3(0, 0, -1);
					transform.localEulerAngles = new Vector3(0, 0, 0f);
					break;
				}
				case TrackType.Y:
				{
					transform.localPosition = new Vector3(0, -175, -1);
					transform.localEulerAngles = new Vector3(0, 0, 90f);
					break;
				}
				case TrackType.Cross:
				case TrackType.ThinCross:
				{
					transform.localPosition = new Vector3(0, 450, -1);
					transform.localEulerAngles = new Vector3(0, 0, 90f);
					break;
				}
				case TrackType.TJunction:
				case TrackType.ThinTJunction:
				{
					transform.localPosition = new Vector3(0, -175, -1);
					transform.localEulerAngles = new Vector3(0, 0, 90f);
					break;
				}
				// HalfTrack sets only a position and keeps the marker's existing rotation; types
				// without a case keep both.
				case TrackType.HalfTrack:
				{
					transform.localPosition = new Vector3(390, -90, -1);
					break;
				}
			}
			if(!parented)
			{
				// Setting transform.parent keeps the world position and rotation set above, so the
				// marker stays in place but stops following the piece. This needs four ancestors.
				transform.parent = transform.parent.parent.parent.parent;
			}
			// The collider becomes 1000 by 126 units after placement, whatever the track type.
			cachedCollider.size = new Vector3(1000, 126, 0.5f);
			enabled = false;
		}
		else
		{
			Debug.Log(transform.parent.parent.name);
		}
	}

	public void ToggleRenderers(bool on) 
	{
		startBackingSprite.cachedRenderer.enabled = arrowSprite.cachedRenderer.enabled = on;
	}
}
