// Plain stand-in for the 2D Toolkit plug-in: an animated sprite without frames, only clip ids and a playing flag.
using System.Collections.Generic;

/// <summary>
/// A clip name gets the next free id the first time it is asked for. Play starts the current clip
/// and it plays until Stop: clips have no frames to run out of.
/// </summary>
public class tk2dAnimatedSprite : tk2dSprite
{
	public int clipId = 0;

	List<string> m_ClipNames = new List<string>();
	bool m_Playing = false;

	public int GetClipIdByName(string name)
	{
		int id = m_ClipNames.IndexOf(name);
		if (id >= 0) return id;
		m_ClipNames.Add(name);
		return m_ClipNames.Count - 1;
	}

	public void Play() { m_Playing = true; }

	public void Stop() { m_Playing = false; }

	public bool isPlaying() { return m_Playing; }
}
