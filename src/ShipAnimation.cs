using UnityEngine;
using System.Collections;

/// <summary>
/// Drives an idle bob for a menu ship: front wing, back wing and body each move on their own
/// coroutine, started at staggered times.
/// </summary>
public class ShipAnimation : MonoBehaviour 
{
	public float YMovement;
	public float rotateLimit;
	public bool animate;
	
	private Transform m_Transform;
	public Transform cachedTransform
	{
		get
		{
			// Only initialze if needed
			if (m_Transform == null)
			{
				m_Transform = transform;
			}
			return m_Transform;
		}
	}
	
	private tk2dSprite m_FrontWing;
	public tk2dSprite cachedFrontWing
	{
		get
		{
			 // Only initialze if needed
			if (m_FrontWing == null)
			{
				m_FrontWing = cachedTransform.FindChild("ShipBody/ShipFrontWing").GetComponent<tk2dSprite>();
			}
			return m_FrontWing;
		}
	}
	
	private tk2dSprite m_BackWing;
	public tk2dSprite cachedBackWing
	{
		get
		{
			 // Only initialze if needed
			if (m_BackWing == null)
			{
				m_BackWing = cachedTransform.FindChild("ShipBody/ShipBackWing").GetComponent<tk2dSprite>();
			}
			return m_BackWing;
		}
	}
	
	private tk2dSprite m_Cockpit;
	public tk2dSprite cachedCockpit
	{
		get
		{
			 // Only initialze if needed
			if (m_Cockpit == null)
			{
				m_Cockpit = cachedTransform.FindChild("ShipBody").GetComponent<tk2dSprite>();
			}
			return m_Cockpit;
		}
	}
	
	//Internal Variables for easing functions
	private Vector3 m_ShipPosition;
	
	void Start () 
	{
		StartCoroutine(coStartAnimations());
	}
	
	//Seperated the starting coroutine into its own little space so as to allow the animation timing to be controlled easier
	IEnumerator coStartAnimations()
	{
		StartCoroutine(coAnimateWing(cachedFrontWing));
		yield return new WaitForSeconds(0.65f);
		StartCoroutine(coAnimateWing(cachedBackWing));
		yield return new WaitForSeconds(0.5f);
        StartCoroutine(coAnimateBody(cachedCockpit));
	}
	
	//This is not a very elegant way of doing what I want to do when it comes to the wing animations.  This is basically very "brutish" but it gets the job done.
	IEnumerator coAnimateWing(tk2dSprite wing)
	{
		float t = 0;
		float duration = 1.0f;
		Vector3 wingPos = wing.cachedTransform.localPosition;
		// The outer loop only checks animate once per full cycle, so clearing it stops motion
		// after the current cycle; if animate is false at start nothing moves at all.
		while(animate)
		{
			// While the wing sprite is disabled this loop is skipped and the outer loop spins one
			// frame at a time until it is enabled again.
			while(wing.enabled)
			{
				//Moving the wing Up
				wingPos = wing.cachedTransform.localPosition;
				t = 0;
				while(t < duration)
				{
					t += Time.deltaTime;
					// Clamping t makes the last frame land exactly on the target, so drift between
					// legs comes only from easing, not from overshoot.
					if(t >= duration) 
					{
						t = duration;
					}
					// A disabled wing only waits one extra frame here; the leg then keeps running
					// to its end.
					if(!wing.enabled)
						yield return 0;
					float wingYPos = tk2dEasing.Ease(wingPos.y,wingPos.y + YMovement,t/duration);
					float wingRot = tk2dEasing.Ease(0,rotateLimit,t/duration);
					
					wing.cachedTransform.localPosition = new Vector3(wing.cachedTransform.localPosition.x, wingYPos, wing.cachedTransform.localPosition.z);
					wing.cachedTransform.localEulerAngles = new Vector3(0,0,wingRot);
					yield return 0;
				}
				
				//Moving the wing back to center
				wingPos = wing.cachedTransform.localPosition;
				t = 0;
				while(t < duration)
				{
					t += Time.deltaTime;
					if(t >= duration) 
					{
						t = duration;
					}
					if(!wing.enabled)
						yield return 0;
					float wingYPos = tk2dEasing.Ease(wingPos.y,wingPos.y - YMovement,t/duration);
					float wingRot = tk2dEasing.Ease(rotateLimit,0,t/duration);
					
					wing.cachedTransform.localPosition = new Vector3(wing.cachedTransform.localPosition.x, wingYPos, wing.cachedTransform.localPosition.z);
					wing.cachedTransform.localEulerAngles = new Vector3(0,0,wingRot);
					yield return 0;
				}
				
				//Moving the wing Down
				wingPos = wing.cachedTransform.localPosition;
				t = 0;
				while(t < duration)
				{
					t += Time.deltaTime;
					if(t >= duration) 
					{
						t = duration;
					}
					if(!wing.enabled)
						yield return 0;
					float wingYPos = tk2dEasing.Ease(wingPos.y,wingPos.y - YMovement,t/duration);
					float wingRot = tk2dEasing.Ease(0,-rotateLimit,t/duration);
					
					wing.cachedTransform.localPosition = new Vector3(wing.cachedTransform.localPosition.x, wingYPos, wing.cachedTransform.localPosition.z);
					wing.cachedTransform.localEulerAngles = new Vector3(0,0,wingRot);
					yield return 0;
				}
				
				//Moving the wing back to Center
				wingPos = wing.cachedTransform.localPosition;
				t = 0;
				while(t < duration)
				{
					t += Time.deltaTime;
					if(t >= duration) 
					{
						t = duration;
					}
					if(!wing.enabled)
						yield return 0;
					float wingYPos = tk2dEasing.Ease(wingPos.y,wingPos.y + YMovement,t/duration);
					float wingRot = tk2dEasing.Ease(-rotateLimit,0,t/duration);
					
					wing.cachedTransform.localPosition = new Vector3(wing.cachedTransform.localPosition.x, wingYPos, wing.cachedTransform.localPosition.z);
					wing.cachedTransform.localEulerAngles = new Vector3(0,0,wingRot);
					yield return 0;
				}
				yield return 0;
			}
			yield return 0;
		}
	}
	
	//This is not a very elegant way of doing what I want to do when it comes to the body animations.  This is basically very "brutish" but it gets the job done.
	IEnumerator coAnimateBody(tk2dSprite cockpit)
	{
		float t = 0;
		float duration = 1.0f;
		Vector3 cockpitPos = cockpit.cachedTransform.localPosition;
		while(animate)
		{
			while(cockpit.enabled)
			{
				//Moving the cockpit Down
				cockpitPos = cockpit.cachedTransform.localPosition;
				t = 0;
				while(t < duration)
				{
					t += Time.deltaTime;
					if(t >= duration) 
					{
						t = duration;
					}
					if(!cockpit.enabled)
						yield return 0;
					float cockPitYPos = tk2dEasing.Ease(cockpitPos.y,cockpitPos.y - YMovement,t/duration);
					
					cockpit.cachedTransform.localPosition = new Vector3(cockpit.cachedTransform.localPosition.x, cockPitYPos, cockpit.cachedTransform.localPosition.z);
					yield return 0;
				}
				
				//Moving the Cockpit back to Center
				cockpitPos = cockpit.cachedTransform.localPosition;
				t = 0;
				while(t < duration)
				{
					t += Time.deltaTime;
					if(t >= duration) 
					{
						t = duration;
					}
					if(!cockpit.enabled)
						yield return 0;
					float cockPitYPos = tk2dEasing.Ease(cockpitPos.y,cockpitPos.y + YMovement,t/duration);
					
					cockpit.cachedTransform.localPosition = new Vector3(cockpit.cachedTransform.localPosition.x, cockPitYPos, cockpit.cachedTransform.localPosition.z);
					yield return 0;
				}
				
				//Moving the Cockpit Up
				cockpitPos = cockpit.cachedTransform.localPosition;
				t = 0;
				while(t < duration)
				{
					t += Time.deltaTime;
					if(t >= duration) 
					{
						t = duration;
					}
					if(!cockpit.enabled)
						yield return 0;
					float cockPitYPos = tk2dEasing.Ease(cockpitPos.y,cockpitPos.y + YMovement,t/duration);
					
					cockpit.cachedTransform.localPosition = new Vector3(cockpit.cachedTransform.localPosition.x, cockPitYPos, cockpit.cachedTransform.localPosition.z);
					yield return 0;
				}
				
				//Moving the Cockpit to Center
				cockpitPos = cockpit.cachedTransform.localPosition;
				t = 0;
				while(t < duration)
				{
					t += Time.deltaTime;
					if(t >= duration) 
					{
						t = duration;
					}
					if(!cockpit.enabled)
						yield return 0;
					float cockPitYPos = tk2dEasing.Ease(cockpitPos.y,cockpitPos.y - YMovement,t/duration);
					
					cockpit.cachedTransform.localPosition = new Vector3(cockpit.cachedTransform.localPosition.x, cockPitYPos, cockpit.cachedTransform.localPosition.z);
					yield return 0;
				}
				yield return 0;
			}
			yield return 0;
		}
	}
}
