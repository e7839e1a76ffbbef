using UnityEngine;

/// <summary>
/// A pause an animation makes when triggerEvent happens: the animation holds still for
/// pauseDuration seconds.
/// </summary>
[System.Serializable]
public class tk2dPause
{
	public TriggerEvent triggerEvent = TriggerEvent.None;
	public float pauseDuration = 0f;
}
