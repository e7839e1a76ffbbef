/*
 * Sets up one track item whose visible part is a child tk2dSprite named "Asset". SetAsset picks
 * the sprite frame for a collectible type, moves or extends the object for some types, and tags
 * the sprite's transform. Becoming visible starts a looping coroutine picked by
 * trackCollectibleType, and becoming invisible stops it. The loops run while isActive is true.
 * GetInfo returns a description from a lazily built string table. Because StartAnimation and
 * StopAnimation both choose the coroutine from the current trackCollectibleType, the type should
 * not change while an animation runs, or StopAnimation will look for a different coroutine name.
 */
using UnityEngine;
using System.Collections;

public class TrackCollectibleManager : MonoBehaviour 
{
	/// <summary>
	/// Chooses the sprite in SetAsset and the coroutine in StartAnimation and StopAnimation. Until
	/// SetAsset is called, the item animates as Boost.
	/// </summary>
	public TrackCollectibles trackCollectibleType = TrackCollectibles.Boost;
	tk2dSprite m_Sprite;
    /// <summary>
    /// Only the outer loops of the animation coroutines read this flag, once per cycle. Stopping a
    /// running loop at once therefore relies on StopAnimation.
    /// </summary>
    public bool isActive = false;
    string[] m_CollectibleInfo;

	public void SetAsset(TrackCollectibles collectibleType)
	{
		trackCollectibleType = collectibleType;
		string resourceName = string.Empty;
		switch (trackCollectibleType)
		{			
			case TrackCollectibles.Boost:
                resourceName = "speed-boost-frame-1";
				break;
				
			case TrackCollectibles.Bump:
                resourceName = "bumper";
				// Only Bump moves the object, setting z to -10 while keeping x and y.
				transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -10);
				break;
				
			case TrackCollectibles.EMP:
                resourceName = "emp-frame-1";
				break;
				
			case TrackCollectibles.Frio:
                resourceName = "laser-part-4";
				break;
				
			case TrackCollectibles.Jump:
                resourceName = "track-jump-lo";
				break;
				
			case TrackCollectibles.Mine:
                resourceName = "mine-1";
				break;
				
			case TrackCollectibles.Multi:
                resourceName = "laser-part-4";
				break;
				
			case TrackCollectibles.Portal:
                // The choice depends on the object's name and not on the type. Only names
                // containing " In" get a SpecialObjectsManager, while both branches use the same
                // sprite.
                if(transform.name.Contains(" In"))
                {
                    resourceName = "portal-in";
                    transform.gameObject.AddComponent<SpecialObjectsManager>().typeOfObject = SpecialObjectsType.Portal;
                }
                else
                {
                    resourceName = "portal-in";
                }
				break;
				
			case TrackCollectibles.Rver:
                resourceName = "laser-part-4";
				break;
				
			case TrackCollectibles.Shield:
                resourceName = "Shield-pick-up";
				break;
				
			case TrackCollectibles.Slw:
                resourceName = "speed-decelerate-frame-1";
                break;

            case TrackCollectibles.Platforms:
                Debug.Log( "Place Moving Platforms" );
                // This case adds a MovingPlatformsManager and leaves resourceName as it was set
                // before the switch.
                transform.gameObject.AddComponent<MovingPlatformsManager>();
                break;

			default:
				resourceName = "speed-boost-frame-1";
				break;
		}
		
		// The sprite is looked up by name in the sprite's own collection, so each name used here
		// must exist there.
		cachedSprite.spriteId = cachedSprite.GetSpriteIdByName(resourceName);
        // The trigger flag is set only when a collider exists.
        if(cachedSprite.cachedCollider)
        {
            cachedSprite.cachedCollider.isTrigger = true;
        }

        // The tag also depends on the object's name rather than on collectibleType, so a Jump type
        // on an object whose name lacks "Jump" is tagged "Collectible".
        if (transform.name.Contains("Jump"))
        {
            cachedSprite.cachedTransform.tag = "JumpTakeOff";
        }
        else
        {
            cachedSprite.cachedTransform.tag = "Collectible";
        }
	}

    /// <summary>
    /// The description of the given type; the object's own type stays as it is.
    /// </summary>
    public string GetInfo(TrackCollectibles collectibleType)
    {
        string info = string.Empty;
        // The index for each case follows the order of the CollectibleInfo table, from 0 for Boost
        // to 11 for Platforms. Reordering either one shifts the text that each type returns. Any
        // other value returns the Boost text.
        switch (collectibleType)
        {
            case TrackCollectibles.Boost:
                info = CollectibleInfo[0];
                break;

            case TrackCollectibles.Bump:
                info = CollectibleInfo[1];
                break;

            case TrackCollectibles.EMP:
                info = CollectibleInfo[2];
                break;

            case TrackCollectibles.Frio:
                info = CollectibleInfo[3];
                break;

            case TrackCollectibles.Jump:
                info = CollectibleInfo[4];
                break;

            case TrackCollectibles.Mine:
                info = CollectibleInfo[5];
                break;

            case TrackCollectibles.Multi:
                info = CollectibleInfo[6];
                break;

            case TrackCollectibles.Portal:
                info = CollectibleInfo[7];
                break;

            case TrackCollectibles.Rver:
                info = CollectibleInfo[8];
                break;

            case TrackCollectibles.Shield:
                info = CollectibleInfo[9];
                break;

            case TrackCollectibles.Slw:
                info = CollectibleInfo[10];
                break;

            case TrackCollectibles.Platforms:
                info = CollectibleInfo[11];
                break;

            default:
                info = CollectibleInfo[0];
                break;
        }
        return info;
    }

    /// <summary>
    /// Builds the twelve-entry table on first read and returns the same array afterwards, so
    /// callers that change an element change it for later calls too.
    /// </summary>
    public string[] CollectibleInfo
    {
        get
        {
            if (m_CollectibleInfo == null)
            {
                m_CollectibleInfo = new string[]
                {
                    "Will give you a speed Boost",
                    "Acts as an obstacle that the player will bounce off",
                    "Will switch off the ship",
                    "it will freeze your ship",
                    "its a jump point",
                    "will disorient your ship",
                    "will give you the ability to have 3 weapons",
                    "Very unique type will transport you to a different part of the track, (Needs an exit point)",
                    "will change the users controls to be reverse (Right = Left)",
                    "Will protext the ship from many of the obstacles",
                    "Decelerates the Ship",
                    "Moving platforms!"
                };
            }
            return m_CollectibleInfo;
        }
    }


    /// <summary>
    /// Animations start only when GameManager.Current.inEditor is false. The flag is set before the
    /// coroutine starts because the loop checks it on entry.
    /// </summary>
    void OnBecameVisible()
    {
        if(!GameManager.Current.inEditor)
        {
            isActive = true;
            StartAnimation();
        }
    }
    /// <summary>
    /// Clears the flag and also stops the coroutine by name, so the animation halts at once instead
    /// of finishing its current cycle.
    /// </summary>
    void OnBecameInvisible()
    {
        isActive = false;
        StopAnimation();
    }

    /// <summary>
    /// Only Boost, Bump, EMP, Mine and Slw have animations. For every other type this method and
    /// StopAnimation do nothing. Starting and stopping by string name lets StopAnimation reach the
    /// coroutine started here.
    /// </summary>
    public void StartAnimation()
    {
        switch (trackCollectibleType)
        {
            case TrackCollectibles.Boost:
                StartCoroutine("BoostAnimation");
                break;
            case TrackCollectibles.Bump:
                StartCoroutine("BumperAnimation");
                break;

            case TrackCollectibles.EMP:
                StartCoroutine("EMPAnimation");
                break;

            case TrackCollectibles.Mine:
                StartCoroutine("MineAnimation");
                break;

            case TrackCollectibles.Slw:
                StartCoroutine("SlowAnimation");
                break;
        }
    }

    public void StopAnimation()
    {
        switch (trackCollectibleType)
        {
            case TrackCollectibles.Boost:
                StopCoroutine("BoostAnimation");
                break;
            case TrackCollectibles.Bump:
                StopCoroutine("BumperAnimation");
                break;

            case TrackCollectibles.EMP:
                StopCoroutine("EMPAnimation");
                break;

            case TrackCollectibles.Mine:
                StopCoroutine("MineAnimation");
                break;

            case TrackCollectibles.Slw:
                StopCoroutine("SlowAnimation");
                break;
        }
    }

    /// <summary>
    /// Pulses the sprite's alpha from 1 down to 0.75 over half a second, then back up over half a
    /// second, repeating while isActive. Only the alpha changes, and the colour channels are kept.
    /// </summary>
    IEnumerator GlowAnimation()
    {
        float t = 0;
        float duration = .5f;
        while (isActive)
        {
            t = 0;
            // Clamping t to duration makes the last frame of each half use an easing ratio of
            // exactly 1, so every half ends at its target alpha.
            while (t < duration)
            {
                t += Time.deltaTime;
                if (t >= duration)
                {
                    t = duration;
                }
                float val = tk2dEasing.Ease(1, .75f, t / duration);
                cachedSprite.color = new Color(cachedSprite.color.r, cachedSprite.color.g, cachedSprite.color.b, val);
                
                yield return 0;
            }

            t = 0;
            while (t < duration)
            {
                t += Time.deltaTime;
                if (t >= duration)
                {
                    t = duration;
                }
                float val = tk2dEasing.Ease(.75f, 1, t / duration);
                cachedSprite.color = new Color(cachedSprite.color.r, cachedSprite.color.g, cachedSprite.color.b, val);
                yield return 0;
            }
        }
    }

    /// <summary>
    /// Replaces the sprite's collider with a new one that tk2d builds for the current sprite, and
    /// then enables it.
    /// </summary>
    void SetColliderToMesh()
    {
        Destroy(cachedSprite.cachedCollider);
        cachedSprite.CreateCollider();
        cachedSprite.cachedCollider.enabled = true;
    }

    /// <summary>
    /// Adds an animated overlay in front of the bumper and spins the two against each other while
    /// the base sprite's alpha pulses like GlowAnimation.
    /// </summary>
    IEnumerator BumperAnimation()
    {
        tk2dAnimatedSprite animSprite;
        // A bumper that has been on screen before keeps its overlay, so the overlay is created
        // only when the sprite has no children. Otherwise child 0 is assumed to carry a
        // tk2dAnimatedSprite.
        if (cachedSprite.cachedTransform.GetChildCount() == 0)
        {
            GameObject sprite = Instantiate(Resources.Load("Prefabs/Misc/AnimatedSprite")) as GameObject;
            animSprite = sprite.GetComponent<tk2dAnimatedSprite>();
            animSprite.cachedTransform.parent = cachedSprite.cachedTransform;
            // A local z of -1 places the overlay in front of the bumper sprite.
            animSprite.cachedTransform.localPosition = new Vector3(0, 0, -1);
        }
        else
        {
            animSprite = cachedSprite.cachedTransform.GetChild(0).GetComponent<tk2dAnimatedSprite>();
        }

        animSprite.cachedRenderer.enabled = true;

        animSprite.clipId = animSprite.GetClipIdByName("BumperHit");
        animSprite.Play();

        float t = 0;
        float duration = .5f;
        while (isActive)
        {
            t = 0;
            while (t < duration)
            {
                t += Time.deltaTime;
                if (t >= duration)
                {
                    t = duration;
                }
                float val = tk2dEasing.Ease(1, .75f, t / duration);
                cachedSprite.color = new Color(cachedSprite.color.r, cachedSprite.color.g, cachedSprite.color.b, val);
                // The rotation steps are per frame, not per second. The base turns +5 degrees and
                // the overlay -15 degrees, so the overlay turns 10 degrees per frame against the
                // world and 20 degrees against its parent, and the speed follows the frame rate.
                cachedSprite.cachedTransform.localEulerAngles += new Vector3(0, 0, 5);
                animSprite.cachedTransform.localEulerAngles -= new Vector3(0, 0, 15);
                yield return 0;
            }

            t = 0;
            while (t < duration)
            {
                t += Time.deltaTime;
                if (t >= duration)
                {
                    t = duration;
                }
                float val = tk2dEasing.Ease(.75f, 1, t / duration);
                cachedSprite.color = new Color(cachedSprite.color.r, cachedSprite.color.g, cachedSprite.color.b, val);
                cachedSprite.cachedTransform.localEulerAngles += new Vector3(0, 0, 5);
                animSprite.cachedTransform.localEulerAngles -= new Vector3(0, 0, 15);
                yield return 0;
            }
        }
    }

    /// <summary>
    /// Shows speed-boost-frame-1 to speed-boost-frame-4 for about half a second each, giving a
    /// two-second cycle. i resets to 1 at the start of every cycle.
    /// </summary>
    IEnumerator BoostAnimation()
    {
        int i = 1;
        float t = 0;
        float duration = .5f;
        while (isActive)
        {
            i = 1;
            t = 0;
            while (t < duration)
            {
                t += Time.deltaTime;
                if (t >= duration)
                {
                    t = duration;
                }
                // The check also covers a destroyed sprite, because Unity objects compare as false
                // once destroyed.
                if (cachedSprite)
                {
                    cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("speed-boost-frame-" + i);
                }
                yield return 0;
            }

            i++;
            t = 0;
            while (t < duration)
            {
                t += Time.deltaTime;
                if (t >= duration)
                {
                    t = duration;
                }
                if (cachedSprite)
                {
                    cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("speed-boost-frame-" + i);
                }
                yield return 0;
            }

            i++;
            t = 0;
            while (t < duration)
            {
                t += Time.deltaTime;
                if (t >= duration)
                {
                    t = duration;
                }
                if (cachedSprite)
                {
                    cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("speed-boost-frame-" + i);
                }
                yield return 0;
            }

            i++;
            t = 0;
            while (t < duration)
            {
                t += Time.deltaTime;
                if (t >= duration)
                {
                    t = duration;
                }
                if (cachedSprite)
                {
                    cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("speed-boost-frame-" + i);
                }
                yield return 0;
            }
        }
    }

    /// <summary>
    /// Cycles speed-decelerate-frame-1 to frame-4 in the same way as BoostAnimation, with half a
    /// second per frame and a two-second loop.
    /// </summary>
    IEnumerator SlowAnimation()
    {
        int i = 1;
        float t = 0;
        float duration = .5f;
        while (isActive)
        {
            i = 1;
            t = 0;
            while (t < duration)
            {
                t += Time.deltaTime;
                if (t >= duration)
                {
                    t = duration;
                }
                if (cachedSprite)
                {
                    cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("speed-decelerate-frame-" + i);
                }
                yield return 0;
            }

            i++;
            t = 0;
            while (t < duration)
            {
                t += Time.deltaTime;
                if (t >= duration)
                {
                    t = duration;
                }
                if (cachedSprite)
                {
                    cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("speed-decelerate-frame-" + i);
                }
                yield return 0;
            }

            i++;
            t = 0;
            while (t < duration)
            {
                t += Time.deltaTime;
                if (t >= duration)
                {
                    t = duration;
                }
                if (cachedSprite)
                {
                    cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("speed-decelerate-frame-" + i);
                }
                yield return 0;
            }

            i++;
            t = 0;
            while (t < duration)
            {
                t += Time.deltaTime;
                if (t >= duration)
                {
                    t = duration;
                }
                if (cachedSprite)
                {
                    cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("speed-decelerate-frame-" + i);
                }
                yield return 0;
            }
        }
    }

    /// <summary>
    /// Uses three frames, emp-frame-1 to emp-frame-3, so one cycle lasts about 1.5 seconds.
    /// </summary>
    IEnumerator EMPAnimation()
    {
        int i = 1;
        float t = 0;
        float duration = .5f;
        while (isActive)
        {
            i = 1;
            t = 0;
            while (t < duration)
            {
                t += Time.deltaTime;
                if (t >= duration)
                {
                    t = duration;
                }
                if (cachedSprite)
                {
                    cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("emp-frame-" + i);
                }
                yield return 0;
            }

            i++;
            t = 0;
            while (t < duration)
            {
                t += Time.deltaTime;
                if (t >= duration)
                {
                    t = duration;
                }
                if (cachedSprite)
                {
                    cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("emp-frame-" + i);
                }
                yield return 0;
            }

            i++;
            t = 0;
            while (t < duration)
            {
                t += Time.deltaTime;
                if (t >= duration)
                {
                    t = duration;
                }
                if (cachedSprite)
                {
                    cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("emp-frame-" + i);
                }
                yield return 0;
            }
        }
    }

    /// <summary>
    /// Alternates mine-1 and mine-2, half a second each, for a one-second cycle.
    /// </summary>
    IEnumerator MineAnimation()
    {
        int i = 1;
        float t = 0;
        float duration = .5f;
        while (isActive)
        {
            i = 1;
            t = 0;
            while (t < duration)
            {
                t += Time.deltaTime;
                if (t >= duration)
                {
                    t = duration;
                }
                if (cachedSprite)
                {
                    cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("mine-" + i);
                }
                yield return 0;
            }

            i++;
            t = 0;
            while (t < duration)
            {
                t += Time.deltaTime;
                if (t >= duration)
                {
                    t = duration;
                }
                if (cachedSprite)
                {
                    cachedSprite.spriteId = cachedSprite.GetSpriteIdByName("mine-" + i);
                }
                yield return 0;
            }
        }
    }


	/// <summary>
	/// Lazily finds the tk2dSprite on the child named "Asset". The lookup runs again whenever the
	/// stored reference is null, including after that sprite is destroyed.
	/// </summary>
	public tk2dSprite cachedSprite
	{
		get
		{
			if (m_Sprite == null)
			{
				m_Sprite = transform.FindChild("Asset").GetComponent<tk2dSprite>();
			}
			return m_Sprite;
		}
	}
}
