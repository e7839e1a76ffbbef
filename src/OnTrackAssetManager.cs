/*
 * Gives a track decoration its sprite and runs a per-type animation only while it is on screen.
 * SetAsset picks the starting sprite from trackAssetType and may move it to local z -8. The
 * visibility callbacks set isActive and call StartAnimation or StopAnimation, which switch on the
 * same enum to start or stop one named coroutine. Each coroutine loops while isActive, swapping
 * frames or easing alpha in 0.5 s steps timed by Time.deltaTime on the child sprite named Asset.
 */
using UnityEngine;
using System.Collections;

public class OnTrackAssetManager : MonoBehaviour 
{
	/// <summary>
	/// This chooses the sprite in SetAsset and which coroutine is started or stopped. If it changes
	/// while a coroutine runs, StopAnimation stops the coroutine for the new value.
	/// </summary>
	public OnTrackAssets trackAssetType;
	
	/// <summary>
	/// Found on first use on the child named Asset; SetAsset and every coroutine write to this
	/// sprite.
	/// </summary>
	public tk2dSprite cachedSprite { get { if(m_Sprite == null) {m_Sprite = transform.FindChild("Asset").GetComponent<tk2dSprite>();} return m_Sprite; } }
	private tk2dSprite m_Sprite;
    
	
	/// <summary>
	/// Each coroutine checks this only at the top of its outer loop, so clearing it alone lets the
	/// current cycle finish; StopAnimation ends the coroutine at once.
	/// </summary>
	public bool isActive;
	
	/// <summary>
	/// Unity calls this when a renderer on this object becomes visible to any camera, so animations
	/// run only while shown.
	/// </summary>
	void OnBecameVisible()
	{
		isActive = true;
		StartAnimation();
	}
	
	void OnBecameInvisible()
	{
		isActive = false;
		StopAnimation();
	}
	
	/// <summary>
	/// Sets the starting sprite name and, for some types, local z -8. It then renames the sprite's
	/// object after the enum value (e.g. DropArrows) and looks the sprite id up by name.
	/// </summary>
	public void SetAsset()
	{
		string nameToBe = "";
		switch(trackAssetType)
		{
			case OnTrackAssets.Billboard:
			{
				nameToBe = "race-track-bill-board";
				cachedSprite.cachedTransform.localPosition = new Vector3(cachedSprite.cachedTransform.localPosition.x, cachedSprite.cachedTransform.localPosition.y, -8f);
				break;
			}
			case OnTrackAssets.DirectionArrow:
			{
				// The editor uses a different arrow sprite name; the flicker below is the same in
				// both cases.
				if(GameManager.Current.inEditor)
				{
					nameToBe = "directionalArrow 1";
				}
				else
				{
					nameToBe = "directionalArrow";
				}
    			// The arrow's flicker comes from this added component, which is why StartAnimation
    			// starts nothing for DirectionArrow. Each call to SetAsset adds another one.
    			MenuAnimations flickerAnim = cachedSprite.gameObject.AddComponent<MenuAnimations>();
    			flickerAnim.animationType = MenuAnimationType.ContinuousFlicker;
    			flickerAnim.totalAnimationDuration = 0.5f;
    			flickerAnim.colToEnd = 0.3f;
    			flickerAnim.ManualStart();
				break;
			}
			case OnTrackAssets.DropArrows:
			{
				nameToBe = "drop-ahead-frame-1";
				break;
			}
			
			case OnTrackAssets.LightTrack:
			{
				nameToBe = "light-track-1";
				break;
			}
			
			case OnTrackAssets.LightTrackProjector:
			{
				nameToBe = "light-track-projector-hi";
				cachedSprite.cachedTransform.localPosition = new Vector3(cachedSprite.cachedTransform.localPosition.x, cachedSprite.cachedTransform.localPosition.y, -8f);
				break;
			}
			
			// Values without their own case are set up like Billboard.
			default:
			{
				nameToBe = "race-track-bill-board";
				cachedSprite.cachedTransform.localPosition = new Vector3(cachedSprite.cachedTransform.localPosition.x, cachedSprite.cachedTransform.localPosition.y, -8f);
				break;
			}
		}
		cachedSprite.cachedTransform.name = trackAssetType.ToString();
		cachedSprite.spriteId = cachedSprite.GetSpriteIdByName(nameToBe);
	}
	
	/// <summary>
	/// Coroutines are started by string name, so renaming an animation method still compiles but no
	/// longer matches here.
	/// </summary>
	public void StartAnimation()
	{
		switch(trackAssetType)
		{
			case OnTrackAssets.Billboard:
			{
				StartCoroutine("BillboardAnimation");
				break;
			}
			
			case OnTrackAssets.DirectionArrow:
			{
				break;
			}
			case OnTrackAssets.DropArrows:
			{
				StartCoroutine("DropArrowsAnim");
				break;
			}
			
			case OnTrackAssets.LightTrack:
			{
				StartCoroutine("LightTrackAnim");
				break;
			}
			
			case OnTrackAssets.LightTrackProjector:
			{
				StartCoroutine("LightTrackProjAnim");
				break;
			}
			
			default:
			{
				StopCoroutine("BillboardAnimation");
				break;
			}
		}
	}
	
	/// <summary>
	/// This uses the same string names as StartAnimation; StopCoroutine(string) only stops
	/// coroutines started by name on this component.
	/// </summary>
	public void StopAnimation()
	{
		switch(trackAssetType)
		{
			case OnTrackAssets.Billboard:
			{
				StopCoroutine("BillboardAnimation");
				break;
			}

			case OnTrackAssets.DirectionArrow:
			{
				break;
			}
			case OnTrackAssets.DropArrows:
			{
				StopCoroutine("DropArrowsAnim");
				break;
			}
			
			case OnTrackAssets.LightTrack:
			{
				StopCoroutine("LightTrackAnim");
				break;
			}

			case OnTrackAssets.LightTrackProjector:
			{
				StopCoroutine("LightTrackProjAnim");
				break;
			}

			default:
			{
				StopCoroutine("BillboardAnimation");
				break;
			}
		}
	}

	/// <summary>
	/// Pulses the sprite's alpha from 1 to 0.75 over 0.5 s and back, keeping its RGB.
	/// </summary>
	private IEnumerator BillboardAnimation()
	{
		float t = 0;
		float duration = 0.5f;
		float val = 0;
		
		while(isActive)
		{
			t = 0;
			while(t < duration)
			{
				t += Time.deltaTime;
				// Clamping makes the last step use t/duration = 1, so each half ends exactly on
				// its target, e.g. t = 0.52 becomes 0.5.
				if(t >= duration)
				{
					t = duration;
				}
				val = tk2dEasing.Ease(1, 0.75f, t/duration);
				cachedSprite.color = new Color(cachedSprite.color.r, cachedSprite.color.g, cachedSprite.color.b, val);
				yield return null;
			}

			t = 0;
			while(t < duration)
			{
				t += Time.deltaTime;
				if(t >= duration)
				{
					t = duration;
				}
				val = tk2dEasing.Ease(0.75f, 1, t/duration);
				cachedSprite.color = new Color(cachedSprite.color.r, cachedSprite.color.g, cachedSprite.color.b, val);
				yield return null;
			}
		}
	}

	/// <summary>
	/// Shows directional-arrow-frame-1 to -4 in turn, each for 0.5 s, and restarts at frame 1 every
	/// 2-second cycle.
	/// </summary>
	private IEnumerator DirectionalArrowsAnim()
	{
		int spriteNo = 1;

		float t = 0;
		float duration = 0.5f;
		while(isActive)
		{
			spriteNo = 1;
			t = 0;
			while(t < duration)
			{
				t += Time.deltaTime;
				if(t >= duration)
				{
					t = duration;
				}

				// The Unity bool check skips the update once the sprite is destroyed, while the
				// timing keeps running.
				if(cachedSprite)
				{
					cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("directional-arrow-frame-" + spriteNo.ToString());
				}
				yield return null;
			}

			spriteNo++;
			t = 0;
			while(t < duration)
			{
				t += Time.deltaTime;
				if(t >= duration)
				{
					t = duration;
				}
				if(cachedSprite)
				{
					cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("directional-arrow-frame-" + spriteNo.ToString());
				}
				yield return null;
			}

			spriteNo++;
			t = 0;
			while(t < duration)
			{
				t += Time.deltaTime;
				if(t >= duration)
				{
					t = duration;
				}
				if(cachedSprite)
				{
					cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("directional-arrow-frame-" + spriteNo.ToString());
				}
				yield return null;
			}

			spriteNo++;
			t = 0;
			while(t < duration)
			{
				t += Time.deltaTime;
				if(t >= duration)
				{
					t = duration;
				}
				if(cachedSprite)
				{
					cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("directional-arrow-frame-" + spriteNo.ToString());
				}
				yield return null;
			}
		}
	}

	/// <summary>
	/// This uses the same four-frame, 0.5 s-per-frame cycle with drop-ahead-frame-N sprites.
	/// SetAsset already shows frame 1 for this type.
	/// </summary>
	private IEnumerator DropArrowsAnim()
	{
		int spriteNo = 1;

		float t = 0;
		float duration = 0.5f;
		while(isActive)
		{
			spriteNo = 1;
			t = 0;
			while(t < duration)
			{
				t += Time.deltaTime;
				if(t >= duration)
				{
					t = duration;
				}

				if(cachedSprite)
				{
					cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("drop-ahead-frame-" + spriteNo.ToString());
				}
				yield return null;
			}

			spriteNo++;
			t = 0;
			while(t < duration)
			{
				t += Time.deltaTime;
				if(t >= duration)
				{
					t = duration;
				}
				if(cachedSprite)
				{
					cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("drop-ahead-frame-" + spriteNo.ToString());
				}
				yield return null;
			}

			spriteNo++;
			t = 0;
			while(t < duration)
			{
				t += Time.deltaTime;
				if(t >= duration)
				{
					t = duration;
				}
				if(cachedSprite)
				{
					cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("drop-ahead-frame-" + spriteNo.ToString());
				}
				yield return null;
			}

			spriteNo++;
			t = 0;
			while(t < duration)
			{
				t += Time.deltaTime;
				if(t >= duration)
				{
					t = duration;
				}
				if(cachedSprite)
				{
					cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("drop-ahead-frame-" + spriteNo.ToString());
				}
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// Alternates light-track-1 and light-track-2 every 0.5 s; one pass of the outer loop covers
	/// two full alternations.
	/// </summary>
	private IEnumerator LightTrackAnim()
	{
		float t = 0;
		float duration = 0.5f;
		while(isActive)
		{
			t = 0;
			while(t < duration)
			{
				t += Time.deltaTime;
				if(t >= duration)
				{
					t = duration;
				}

				if(cachedSprite)
				{
					cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("light-track-1");
				}
				yield return null;
			}

			t = 0;
			while(t < duration)
			{
				t += Time.deltaTime;
				if(t >= duration)
				{
					t = duration;
				}
				if(cachedSprite)
				{
					cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("light-track-2");
				}
				yield return null;
			}

			t = 0;
			while(t < duration)
			{
				t += Time.deltaTime;
				if(t >= duration)
				{
					t = duration;
				}
				if(cachedSprite)
				{
					cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("light-track-1");
				}
				yield return null;
			}

			t = 0;
			while(t < duration)
			{
				t += Time.deltaTime;
				if(t >= duration)
				{
					t = duration;
				}
				if(cachedSprite)
				{
					cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("light-track-2");
				}
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// Alternates the projector's hi and lo sprites every 0.5 s, starting on hi, which is the
	/// sprite SetAsset picks for this type.
	/// </summary>
	private IEnumerator LightTrackProjAnim()
	{
		float t = 0;
		float duration = 0.5f;
		while(isActive)
		{
			t = 0;
			while(t < duration)
			{
				t += Time.deltaTime;
				if(t >= duration)
				{
					t = duration;
				}

				if(cachedSprite)
				{
					cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("light-track-projector-hi");
				}
				yield return null;
			}

			t = 0;
			while(t < duration)
			{
				t += Time.deltaTime;
				if(t >= duration)
				{
					t = duration;
				}
				if(cachedSprite)
				{
					cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("light-track-projector-lo");
				}
				yield return null;
			}

			t = 0;
			while(t < duration)
			{
				t += Time.deltaTime;
				if(t >= duration)
				{
					t = duration;
				}
				if(cachedSprite)
				{
					cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("light-track-projector-hi");
				}
				yield return null;
			}

			t = 0;
			while(t < duration)
			{
				t += Time.deltaTime;
				if(t >= duration)
				{
					t = duration;
				}
				if(cachedSprite)
				{
					cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("light-track-projector-lo");
				}
				yield return null;
			}
		}
	}
}
