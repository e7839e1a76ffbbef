/*
 * Flips and rotates this corner to match how its grandparent is mirrored. FixCorner runs once at
 * Start and compares the grandparent's local scale with four sign patterns that are built on first
 * use. The pattern that matches sets this transform's local scale and Z rotation.
 */
using UnityEngine;

public class DiagonalCornerFixer : MonoBehaviour
{
	
	private Transform mainParent;
	private Transform m_Transform;
	private Vector3[] m_AllScales;
	
	public Transform cachedTransform
	{
		get {
			if (m_Transform == null)
			{
				m_Transform = transform;
			}
			
			return m_Transform;
		}
	}
	
	public Transform cachedMainParent
	{
		get {
			if (mainParent == null)
			{
				// This takes the grandparent, not the parent. The object needs at least two
				// ancestors, or the chained parent access throws.
				mainParent = cachedTransform.parent.parent.transform;
			}
			
			return mainParent;
		}
	}
		
	void Start () 
	{
		FixCorner();
	}
	
	public void FixCorner()
	{
		// Unity's Vector3 == allows a tiny tolerance. A scale that matches none of the four
		// patterns, such as (2,1,1), leaves this transform unchanged.
		if(cachedMainParent.localScale == cachedAllScales[0])
		{
			// The unflipped (1,1,1) parent and the doubly flipped (-1,-1,1) parent both give a Y
			// flip plus a 90° turn about Z.
			cachedTransform.localScale = new Vector3(1,-1,1);
			cachedTransform.localEulerAngles = new Vector3(0,0,90);
		}
		else if(cachedMainParent.localScale == cachedAllScales[1])
		{
			cachedTransform.localScale = new Vector3(1,1,1);
			cachedTransform.localEulerAngles = new Vector3(0,0,0);
		}
		else if(cachedMainParent.localScale == cachedAllScales[2])
		{
			cachedTransform.localScale = new Vector3(1,1,1);
			cachedTransform.localEulerAngles = new Vector3(0,0,0);
		}
		else if(cachedMainParent.localScale == cachedAllScales[3])
		{
			cachedTransform.localScale = new Vector3(1,-1,1);
			cachedTransform.localEulerAngles = new Vector3(0,0,90);
		}
	}
	
	public Vector3[] cachedAllScales
	{
		get
		{
			if(m_AllScales == null)
			{
					// FixCorner's branches depend on this index order.
					m_AllScales = new Vector3[4];
					m_AllScales[0] = new Vector3(1,1,1);
					m_AllScales[1] = new Vector3(1,-1,1);
					m_AllScales[2] = new Vector3(-1,1,1);
					m_AllScales[3] = new Vector3(-1,-1,1);
			}
			return m_AllScales;
		}
	}
}
