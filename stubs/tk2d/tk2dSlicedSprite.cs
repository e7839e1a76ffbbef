// Plain stand-in for the 2D Toolkit plug-in: a nine-sliced sprite that keeps its values and draws nothing.
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions = Vector2.zero;
	public float borderLeft = 0f;

	/// <summary>
	/// Applies dimensions and borders to the mesh; there is no mesh here.
	/// </summary>
	public void Build() { }
}
