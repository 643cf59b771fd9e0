using UnityEngine;

/// <summary>
/// A loaded clip of a sound id with the subtitle shown while it plays (empty for none).
/// </summary>
public class AudioClipWrapper
{
	public AudioClip clip;
	public string subtitle;
}
