/// <summary>
/// One queued score popup: its text, the delay after the previous one, and how long it grows in.
/// </summary>
public class PopupTextInfo
{
	public string score;
	public float time;
	public float popupTime;
}
