/*
 * Compares gradients by the last character of their name read as a digit; a non-digit counts as 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SortByName : IComparer<FourVertexGradient>
{
	public int Compare(FourVertexGradient a, FourVertexGradient b) 
	{
		int aDigit = 0;
		int bDigit = 0;		

		int.TryParse(a.name.Substring(a.name.Length - 1), out aDigit);
		int.TryParse(b.name.Substring(b.name.Length - 1), out bDigit);
		
		if (aDigit < bDigit)
			return -1;
		return 1;
	}
}
