/// <summary>
/// The subtitle line shown during cutscenes.
/// </summary>
public class HUD_DirectorCut : HUD_Text
{
	protected override void Create()
	{
		_type = EHUDElementType.DIRECTOR_CUT;
		base.Create();
	}
}
