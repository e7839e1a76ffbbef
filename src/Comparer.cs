using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Orders by ascending value; never returns 0, so equal values have no stable order.
/// </summary>
public class Comparer : IComparer<KeyValuePair<tk2dGuiElement, float>>
{
	public int Compare(KeyValuePair<tk2dGuiElement, float> a, KeyValuePair<tk2dGuiElement, float> b) 
	{
		if (a.Value < b.Value)
			return -1;

		return 1;
	}
}
