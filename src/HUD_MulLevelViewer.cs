/// <summary>
/// Shows the endless mode's score multiplier, with the text that rides along with it.
/// </summary>
public class HUD_MulLevelViewer : HUD_Text
{
	protected override void Create()
	{
		_type = EHUDElementType.MUL_SUR_SCORE_INDICATOR;
		base.Create();
	}

	public void SetText(MulLevelHudInfo info)
	{
		SetText(string.IsNullOrEmpty(info.movingText)
			? string.Format("x{0}", info.mulLevel)
			: string.Format("x{0} {1}", info.mulLevel, info.movingText));
	}
}
