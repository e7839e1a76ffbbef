using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Orders by descending local y, highest first; equal heights compare equal, as List.Sort requires.
/// </summary>
public class MenuButtonsComparer : IComparer<tk2dGuiElement>
{
	public int Compare(tk2dGuiElement a, tk2dGuiElement b) 
	{
		if (a.cachedTransform.localPosition.y < b.cachedTransform.localPosition.y)
			return 1;
		if (a.cachedTransform.localPosition.y == b.cachedTransform.localPosition.y)
			return 0;
		
		return -1;
	}
}
