/// <summary>
/// Recap layouts, with the default at zero and an airplane layout at one.
/// </summary>
public enum RecapLayout
{
	Default = 0,
	AirPlaneRecapLayout = 1
}
