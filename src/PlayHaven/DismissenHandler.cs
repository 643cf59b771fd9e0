/*
 * Dismiss callback with a request id and a reason, where Unknown is the reason enum's zero value.
 */
namespace PlayHaven
{
	public delegate void DismissHandler(int requestId, DismissType dismissType);
	public enum DismissType
	{
		Unknown,
		PHPublisherContentUnitTriggeredDismiss,
		PHPublisherNativeCloseButtonTriggeredDismiss,
		PHPublisherApplicationBackgroundTriggeredDismiss,
		PHPublisherNoContentTriggeredDismiss
	}
}
