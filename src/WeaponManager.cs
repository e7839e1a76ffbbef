/*
 * Runs one reusable weapon object owned by a ship. CorrectWeaponDetails stores the owner and its
 * weaponSpeed, then starts ShootWeapon, PlaceMine or PlaceEMP according to the weapon type; each
 * plays a clip, shows the object and sets it at the ship's shooting point under playerParent.
 * Hitting another ship or a wall stops the flight coroutine and calls ResetWeapon, which hides the
 * weapon and parks it on the shooting point. isAvailable is false while the weapon is shown and
 * true once it is hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class WeaponManager : MonoBehaviour {

	private Transform m_Transform;
	private Rigidbody m_Rigidbody;
	private Collider m_Collider;
	private tk2dAnimatedSprite m_AnimatedSprite;
	
	public ShipController playerShip;
	public Weapons weaponType;
	public bool isAvailable;
	float weaponSpeed;
	
	public float speedMultiplier = 2f;
	
	private Vector3 weaponDirection;
	
	void OnTriggerEnter(Collider col)
	{
		// Contacts with the owning ship and with other weapons do nothing, and neither do tags not
		// listed here.
		switch (col.tag) {
			case "Player":
				ShipController shipController = col.GetComponent<ShipController>();
				//prevent collision with own ship
				if(shipController != playerShip) {
					shipController.GotShot(this);
					// Stops the flight timer, as a wall hit does, so it cannot reset this weapon
					// when it is fired again.
					StopCoroutine("ShootWeapon");
					ResetWeapon();
				} else {
					return;
				}
				break;
			case "Walls":
				StopCoroutine("ShootWeapon");
				ResetWeapon();
				break;
			case "Weapons":
				break;
			case "Portal":
				Debug.Log("Portal Entered");
				// GetComponent gives null if the portal's parent lacks a SpecialObjectsManager,
				// and the coroutine then throws when it reads portalOut.
				SpecialObjectsManager specMan = col.gameObject.transform.parent.GetComponent<SpecialObjectsManager>();
				
				StartCoroutine(coPortalEntered(specMan));
				break;
		}
		
	}
	
	/// <summary>
	/// Mesh renderers, the collider, the animation and isAvailable are switched together here, so
	/// they stay in step.
	/// </summary>
	void ToggleWeapon(bool on)
	{
		foreach(MeshRenderer mesh in cachedTransform.GetComponentsInChildren<MeshRenderer>())
		{
			mesh.enabled = on;	
		}
		
		cachedCollider.enabled = on;
		
		if (on) {
			isAvailable = false;
			cachedAnimatedSprite.Play();
		} else {
			cachedAnimatedSprite.Stop();
			isAvailable = true;
		}
	}
	
	/// <summary>
	/// Must run before any firing coroutine, because those coroutines read playerShip and
	/// weaponSpeed. Only ShootWeapon is started by name, and StopCoroutine with a string stops only
	/// coroutines started that way.
	/// </summary>
	public void CorrectWeaponDetails(Weapons weapon, ShipController shipController)
	{
		isAvailable = true;
		weaponType = weapon;
		playerShip = shipController;
		weaponSpeed = playerShip.weaponSpeed;
		if(weaponType == Weapons.Mine)
		{
			StartCoroutine(PlaceMine());	
		}else if(weaponType == Weapons.EMP)
		{
			StartCoroutine(PlaceEMP());	
		}else{
			StartCoroutine("ShootWeapon");
		}
	}

	IEnumerator ShootWeapon()
	{
		// The body must be non-kinematic for the force below to move it. Freezing X and Y rotation
		// and Z position keeps the flight flat.
		cachedRigidbody.isKinematic = false;
		cachedRigidbody.constraints = RigidbodyConstraints.FreezeRotationX |
									RigidbodyConstraints.FreezeRotationY |
									RigidbodyConstraints.FreezePositionZ;
		
		cachedAnimatedSprite.clipId = cachedAnimatedSprite.GetClipIdByName("BulletAnimations");
		
		ToggleWeapon(true);
		cachedTransform.parent = playerShip.playerParent;
		cachedAnimatedSprite.cachedTransform.localScale = Vector3.one;
		
		// Local X is the shooting point's world X minus the parent's local X; for example, 500
		// minus 200 gives 300. Y takes the world Y as is, and Z is fixed at -13.
		cachedTransform.localPosition = new Vector3(playerShip.cachedShipShootingPoint.cachedTransform.position.x - cachedTransform.parent.localPosition.x
														, playerShip.cachedShipShootingPoint.cachedTransform.position.y
														, -13);
		cachedTransform.localEulerAngles = new Vector3(playerShip.cachedTransform.localEulerAngles.x,
														playerShip.cachedTransform.localEulerAngles.y, 
														playerShip.cachedTransform.localEulerAngles.z);
		// The force is weaponSpeed times speedMultiplier, applied once along the weapon's local
		// up; for example, 50 times the default 2 gives 100.
		cachedRigidbody.AddRelativeForce(Vector3.up * (weaponSpeed * speedMultiplier));
		
		// Counts about ten seconds of frame time. If a hit already reset the weapon, isAvailable
		// is true and this timeout skips a second reset.
		float t = 0.0f;
		while (t < 10.0f)
		{
			t += Time.deltaTime;
			if (t >= 10.0f)
			{
				t = 10.0f;
			}
			yield return 0;
		}
		
		if (!isAvailable) {
			ResetWeapon();
		}
	}
	
	/// <summary>
	/// Placed like a shot but with no force and no timeout, so a mine stays put until a ship or
	/// wall contact resets it. PlaceEMP differs only in its clip.
	/// </summary>
	IEnumerator PlaceMine()
	{
		Debug.Log("Place " + weaponType.ToString());
		cachedAnimatedSprite.clipId = cachedAnimatedSprite.GetClipIdByName("MineAnim");
		ToggleWeapon(true);
		cachedTransform.parent = playerShip.playerParent;
		cachedAnimatedSprite.cachedTransform.localScale = Vector3.one;
		
		cachedTransform.localPosition = new Vector3(playerShip.cachedShipShootingPoint.cachedTransform.position.x - cachedTransform.parent.localPosition.x
														, playerShip.cachedShipShootingPoint.cachedTransform.position.y
														, -13);
		cachedTransform.localEulerAngles = new Vector3(playerShip.cachedTransform.localEulerAngles.x,
														playerShip.cachedTransform.localEulerAngles.y, 
														playerShip.cachedTransform.localEulerAngles.z);
														
		yield return 0;
	}
	
	IEnumerator PlaceEMP()
	{
		Debug.Log("Place " + weaponType.ToString());
		cachedAnimatedSprite.clipId = cachedAnimatedSprite.GetClipIdByName("EMPAnim");
		ToggleWeapon(true);
		cachedTransform.parent = playerShip.playerParent;
		cachedAnimatedSprite.cachedTransform.localScale = Vector3.one;
		
		cachedTransform.localPosition = new Vector3(playerShip.cachedShipShootingPoint.cachedTransform.position.x - cachedTransform.parent.localPosition.x
														, playerShip.cachedShipShootingPoint.cachedTransform.position.y
														, -13);
		cachedTransform.localEulerAngles = new Vector3(playerShip.cachedTransform.localEulerAngles.x,
														playerShip.cachedTransform.localEulerAngles.y, 
														playerShip.cachedTransform.localEulerAngles.z);
														
		yield return 0;
	}
	
	/// <summary>
	/// Velocity is cleared while the body is non-kinematic. The weapon is then parented under the
	/// shooting point at local z -1 and made kinematic, so it moves with the ship until it is used
	/// again.
	/// </summary>
	public void ResetWeapon()
	{
		cachedRigidbody.constraints = RigidbodyConstraints.FreezeRotation |
									RigidbodyConstraints.FreezePositionZ |
									RigidbodyConstraints.FreezePositionX |
									RigidbodyConstraints.FreezePositionY;
		cachedRigidbody.isKinematic = false;
		cachedRigidbody.velocity = Vector3.zero;
		cachedTransform.parent = playerShip.cachedShipShootingPoint.cachedTransform;
		cachedTransform.localPosition = new Vector3(0, 0, -1);
		cachedTransform.localEulerAngles = Vector3.zero;
		cachedRigidbody.isKinematic = true;
		
		ToggleWeapon(false);
	}
	
	IEnumerator coPortalEntered(SpecialObjectsManager specMan)
	{
		// Parenting to the portal exit briefly zeroes local X and Y but keeps Z, and restoring the
		// original parent keeps that world position. The weapon then faces the exit's Z angle and
		// gets the same push as a shot.
		Transform originalParent = cachedTransform.parent;
		cachedRigidbody.velocity = Vector3.zero;
		cachedTransform.parent = specMan.portalOut.transform;
		cachedTransform.localPosition = new Vector3(0,0,cachedTransform.localPosition.z);
		cachedTransform.parent = originalParent;
		cachedTransform.localEulerAngles = new Vector3(0,0,specMan.portalOut.transform.localEulerAngles.z);
		cachedRigidbody.AddRelativeForce(Vector3.up * weaponSpeed * speedMultiplier);
		yield return 0;
	}
	
	public Transform cachedTransform{
		get{
			if(m_Transform == null){
				m_Transform = transform;
			}
			return m_Transform;
		}
	}
	
	public Rigidbody cachedRigidbody{
		get{
			if(m_Rigidbody == null){
				m_Rigidbody = cachedTransform.rigidbody;
			}
			return m_Rigidbody;
		}
	}
	
	public Collider cachedCollider{
		get{
			if(m_Collider == null){
				m_Collider = cachedTransform.collider;
			}
			return m_Collider;
		}
	}
	
	public tk2dAnimatedSprite cachedAnimatedSprite{
		get{
			if(m_AnimatedSprite == null){
				m_AnimatedSprite = cachedTransform.GetComponent<tk2dAnimatedSprite>();
			}
			return m_AnimatedSprite;
		}
	}
}
