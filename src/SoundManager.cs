using UnityEngine;

/// <summary>
/// Plays the game's sound effects and music through the AudioSource of the "SoundManager" object,
/// which also holds the SoundBox the clips are looked up in. Callers check Current first, so a
/// scene without it plays no sound.
/// </summary>
public class SoundManager : MonoBehaviour
{
	static SoundManager s_Inst = null;

	public static SoundManager Current
	{
		get
		{
			return s_Inst;
		}
	}

	SoundBox m_SoundBox;
	AudioSource m_AudioSource;

	void Awake ()
	{
		s_Inst = this;
	}

	void OnDestroy ()
	{
		if(s_Inst == this)
		{
			s_Inst = null;
		}
	}

	public SoundBox cachedSoundBox
	{
		get
		{
			if(m_SoundBox == null)
			{
				m_SoundBox = GetComponent<SoundBox>();
			}
			return m_SoundBox;
		}
	}

	/// <summary>
	/// The object's AudioSource, added on first use when the object has none.
	/// </summary>
	public AudioSource cachedAudioSource
	{
		get
		{
			if(m_AudioSource == null)
			{
				m_AudioSource = GetComponent<AudioSource>();
				if(m_AudioSource == null)
				{
					m_AudioSource = gameObject.AddComponent<AudioSource>();
				}
			}
			return m_AudioSource;
		}
	}

	/// <summary>
	/// Plays an effect over whatever is playing. An unknown key gives a null clip, which is skipped.
	/// </summary>
	public void PlaySound (AudioClip sound)
	{
		if(sound == null)
		{
			return;
		}
		cachedAudioSource.PlayOneShot(sound);
	}

	/// <summary>
	/// Loops the given music at the given volume, replacing the music playing. Asking again for the
	/// music already playing only sets the volume, so it does not start over.
	/// </summary>
	public void PlayMusic (AudioClip music, float volume)
	{
		if(music == null)
		{
			return;
		}
		cachedAudioSource.volume = volume;
		if(cachedAudioSource.clip == music && cachedAudioSource.isPlaying)
		{
			return;
		}
		cachedAudioSource.clip = music;
		cachedAudioSource.loop = true;
		cachedAudioSource.Play();
	}
}
