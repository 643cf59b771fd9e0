/// <summary>
/// Where the store's purchase flow stands: Idle when no purchase waits for the billing service.
/// </summary>
public enum LoadingState
{
	Idle,
	Purchasing
}
