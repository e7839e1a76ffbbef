using UnityEngine;

/// <summary>
/// Sits on a special track collectible. A portal's entry piece, named "PortalN In", carries it and
/// is linked to the exit piece "PortalN Out" of the same level once the level is built. Only the
/// entry is tagged "Portal", the tag ships and weapons teleport on; the exit stays a plain
/// collectible.
/// </summary>
public class SpecialObjectsManager : MonoBehaviour
{
	public SpecialObjectsType typeOfObject;
	public GameObject portalIn;
	public GameObject portalOut;

	/// <summary>
	/// Links this entry to its exit. The exit is the piece named as this one with " Out" for " In";
	/// a piece not named that way looks for the exit of portal number index. The search covers the
	/// whole level this piece belongs to. Without an exit the entry is left untagged, so nothing
	/// teleports to a missing exit.
	/// </summary>
	public void FindPortals (int index)
	{
		if(typeOfObject != SpecialObjectsType.Portal)
		{
			return;
		}

		portalIn = gameObject;

		string exitName;
		if(name.EndsWith(" In"))
		{
			exitName = name.Substring(0, name.Length - 3) + " Out";
		}
		else
		{
			exitName = "Portal" + index + " Out";
		}

		Transform exit = FindInChildren(transform.root, exitName);
		if(exit == null)
		{
			Debug.Log("No exit named " + exitName + " for " + name);
			portalOut = null;
			return;
		}
		portalOut = exit.gameObject;

		// The trigger is the "Asset" child, whose parent (this piece) the ship reads the link from.
		TrackCollectibleManager collectible = GetComponent<TrackCollectibleManager>();
		if(collectible != null && collectible.cachedSprite != null)
		{
			collectible.cachedSprite.cachedTransform.tag = "Portal";
		}
	}

	static Transform FindInChildren (Transform parent, string childName)
	{
		for(int i = 0; i < parent.GetChildCount(); i++)
		{
			Transform child = parent.GetChild(i);
			if(child.name == childName)
			{
				return child;
			}
			Transform found = FindInChildren(child, childName);
			if(found != null)
			{
				return found;
			}
		}
		return null;
	}
}
