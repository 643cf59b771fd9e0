/*
 * Callback with a request id and a purchase, plus three purchase resolutions: Buy, Cancel and
 * Error.
 */
namespace PlayHaven
{
	public delegate void PurchasePresentedTriggerHandler(int requestId, Purchase purchase);
	public enum PurchaseResolution
	{
		Buy,
		Cancel,
		Error
	}
}
