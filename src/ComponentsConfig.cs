/// <summary>
/// Settings of the session's components.
/// </summary>
public class ComponentsConfig
{
	/// <summary>
	/// The time server that ServerTime asks.
	/// </summary>
	public string ServerTimeURL = "pool.ntp.org";
}
