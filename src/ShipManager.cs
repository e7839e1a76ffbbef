/*
 * Holds one ship choice on the ship selection screen: it reads that ship's handling, acceleration
 * and speed ratings from GameManager's info list, picks the name, ship and icon sprites for its
 * ID, and shows Nostro with a highlighted backing.
 */
using UnityEngine;

public class ShipManager : MonoBehaviour
{
	private tk2dSprite m_Name;
	public tk2dSprite cachedName
	{
		get
		{
			 // Only initialze if needed
			if (m_Name == null)
			{
				m_Name = transform.GetComponent<tk2dSprite>();
			}
			return m_Name;
		}
	}

	private tk2dSprite m_Ship;
	public tk2dSprite cachedShip
	{
		get
		{
			 // Only initialze if needed
			if (m_Ship == null)
			{
				m_Ship = transform.FindChild("Ship").GetComponent<tk2dSprite>();
			}
			return m_Ship;
		}
	}

	private tk2dSprite m_Icon;
	public tk2dSprite cachedIcon
	{
		get
		{
			 // Only initialze if needed
			if (m_Icon == null)
			{
				m_Icon = transform.FindChild("Ship/Icon").GetComponent<tk2dSprite>();
			}
			return m_Icon;
		}
	}

	private tk2dSprite m_Backing;
	public tk2dSprite cachedBacking
	{
		get
		{
			 // Only initialze if needed
			if (m_Backing == null)
			{
				m_Backing = transform.FindChild("Ship/ShipBacking").GetComponent<tk2dSprite>();
			}
			return m_Backing;
		}
	}

	public int handling;
	public int acceleration;
	public int speed;
	public Ships shipName;
	public int shipID;

    public void CorrectDetails()
    {
        // info holds three ratings per ship, counted from ID 1: ship 1 reads info[0] to info[2] as
        // handling, acceleration and speed, ship 2 reads info[3] to info[5]. A rating that fails
        // to parse becomes 0.
        int.TryParse(GameManager.Current.info[(shipID*3) - 3], out handling);
        int.TryParse(GameManager.Current.info[(shipID * 3) - 2], out acceleration);
        int.TryParse(GameManager.Current.info[(shipID * 3) - 1], out speed);

        if (shipName == Ships.Nostro)
        {
			// The promoted ship, Nostro (ship selection starts on it), gets the highlighted backing;
			// every other ship gets the plain one.
			cachedBacking.spriteId = cachedBacking.GetSpriteIdByName("ship-backing-hi");
        }else
        {
			cachedBacking.spriteId = cachedBacking.GetSpriteIdByName("ship-backing-lo");
        }
        // Sprite names end in the ship ID, e.g. "small-ship-2".
        cachedName.spriteId = cachedName.GetSpriteIdByName("ship-name-" + shipID);
        cachedShip.spriteId = cachedShip.GetSpriteIdByName("small-ship-" + shipID);
        cachedIcon.spriteId = cachedIcon.GetSpriteIdByName("ship-icon-" + shipID);
    }

    /// <summary>
    /// Shows or hides all four sprites and resets the backing highlight so only Nostro's stays
    /// highlighted.
    /// </summary>
    public void ToggleRenderers(bool on)
    {
        cachedName.cachedRenderer.enabled = cachedBacking.cachedRenderer.enabled = cachedIcon.cachedRenderer.enabled = cachedShip.cachedRenderer.enabled = on;
        if (shipName == Ships.Nostro)
        {
            cachedBacking.spriteId = cachedBacking.GetSpriteIdByName("ship-backing-hi");
        }
        else
        {
            cachedBacking.spriteId = cachedBacking.GetSpriteIdByName("ship-backing-lo");
        }
    }
}
