using UnityEngine;

/// <summary>
/// The race-time music component. It starts switched off; RaceMaster switches it on when the race
/// starts and off again when the race ends or the player leaves it. Only that switch is used.
/// </summary>
public class SoundTempoReader : MonoBehaviour
{
	static SoundTempoReader s_Inst = null;

	public static SoundTempoReader Current
	{
		get
		{
			if(s_Inst == null)
			{
				Debug.Log("Error! No Existing Sound Tempo Reader!");
			}
			return s_Inst;
		}
	}

	void Awake ()
	{
		s_Inst = this;
		enabled = false;
	}
}
