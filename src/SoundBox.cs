/*
 * Maps string keys to audio clips for sound effects and for music, built in Start from pairs of
 * parallel lists filled in the inspector. Lookups return null or false for unknown keys, and music
 * can also be added at runtime.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SoundBox : MonoBehaviour
{
	public List<string> soundEffectKeys = new List<string>();
	public List<AudioClip> soundEffectVals = new List<AudioClip>();
	private Dictionary<string, AudioClip> m_SoundEffects = new Dictionary<string, AudioClip>();
	
	// duplicate, but with music -----------------------------------
	public List<string> musicKeys = new List<string>();
	public List<AudioClip> musicVals = new List<AudioClip>();
	private Dictionary<string, AudioClip> m_Music = new Dictionary<string, AudioClip>();
	//----------------------------------------------------------------------------
	void Start ()
	{
		// safety
		if (soundEffectKeys.Count != soundEffectVals.Count || musicKeys.Count != musicVals.Count) {
			// Only logs; the loops below still index the value lists by the key count, so a
			// shorter value list throws.
			Debug.LogError ("Error! Sound Effect Keys & Sound Effect Values don't have the same length");
		}

		for (int i = 0; i < soundEffectKeys.Count; i++) {
			// Dictionary.Add throws on a duplicate or null key, which ends Start before the
			// remaining pairs are added.
			m_SoundEffects.Add (soundEffectKeys [i], soundEffectVals [i]);
		}
		
		// add musics for instant loading
		for (int i = 0; i < musicKeys.Count; i++) {
			m_Music.Add (musicKeys [i], musicVals [i]);
		}
		
	}
	
	/// <summary>
	/// Before Start runs, both maps are empty and every lookup misses.
	/// </summary>
	public AudioClip GetSoundForKey (string key)
	{
		AudioClip result = null;
		m_SoundEffects.TryGetValue (key, out result);
		return result;
	}

	public bool TryGetSoundForKey (string key, out AudioClip clip)
	{
		return m_SoundEffects.TryGetValue (key, out clip);
	}

	public void AddMusicForKey (AudioClip music, string key) // added for instant loading
	{
		// Throws if the key is already present, including keys loaded in Start.
		m_Music.Add (key, music);
	}

	public AudioClip GetMusicForKey (string key) // added for instant loading
	{
		AudioClip result = null;
		m_Music.TryGetValue (key, out result);
		return result;
	}
 	
	public bool TryGetMusicForKey (string key, out AudioClip clip)
	{
		return m_Music.TryGetValue (key, out clip);
	}
}
