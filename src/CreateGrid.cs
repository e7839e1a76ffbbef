/*
 * Component holding one inspector integer, xCount; Start and Update do no work.
 */
using UnityEngine;

public class CreateGrid : MonoBehaviour 
{
	public int xCount;
	
	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}
}
