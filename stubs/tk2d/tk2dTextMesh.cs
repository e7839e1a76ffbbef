// Plain stand-in for the 2D Toolkit plug-in: a text mesh that keeps its values; Commit hands it to onCommit.
using UnityEngine;

/// <summary>
/// Setting text, colour and the rest only stores them; Commit is what shows the text. The start
/// program sets onCommit to print committed text.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : tk2dGuiElement
{
	/// <summary>
	/// Called by every Commit with the committed text mesh.
	/// </summary>
	public static System.Action<tk2dTextMesh> onCommit;

	[SerializeField] string m_Text = "";

	public tk2dFontData font = null;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public TextAnchor anchor;
	/// <summary>
	/// Characters to show at most (0: no limit); kept for whoever shows the text.
	/// </summary>
	public int maxChars = 0;
	public bool autoTruncate = false;

	public string text { get { return m_Text; } set { m_Text = value; } }

	public void Commit()
	{
		if (onCommit != null) onCommit(this);
	}
}
