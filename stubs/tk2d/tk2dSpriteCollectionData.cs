// Plain stand-in for the 2D Toolkit plug-in: a sprite collection without art, only names and ids.
using System.Collections.Generic;

/// <summary>
/// A sprite collection holds no images here, only sprite names. A name gets the next free id the
/// first time it is asked for, and keeps it; spriteDefinitions[id].name gives the name back.
/// </summary>
public class tk2dSpriteCollectionData
{
	/// <summary>
	/// The collection used by sprites that were given none.
	/// </summary>
	public static tk2dSpriteCollectionData defaultCollection = new tk2dSpriteCollectionData();

	public List<tk2dSpriteDefinition> spriteDefinitions = new List<tk2dSpriteDefinition>();

	public int GetSpriteIdByName(string name)
	{
		for (int i = 0; i < spriteDefinitions.Count; i++)
			if (spriteDefinitions[i].name == name) return i;

		tk2dSpriteDefinition definition = new tk2dSpriteDefinition();
		definition.name = name;
		spriteDefinitions.Add(definition);
		return spriteDefinitions.Count - 1;
	}
}

/// <summary>
/// One sprite of a collection: only its name.
/// </summary>
public class tk2dSpriteDefinition
{
	public string name;
}
