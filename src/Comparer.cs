using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Orders by ascending value; equal values compare equal, as List.Sort requires.
/// </summary>
public class Comparer : IComparer<KeyValuePair<tk2dGuiElement, float>>
{
	public int Compare(KeyValuePair<tk2dGuiElement, float> a, KeyValuePair<tk2dGuiElement, float> b) 
	{
		if (a.Value < b.Value)
			return -1;
		if (a.Value == b.Value)
			return 0;

		return 1;
	}
}
