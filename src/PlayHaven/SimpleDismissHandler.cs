/*
 * Dismiss callback with no arguments, unlike the handlers that carry a request id.
 */
namespace PlayHaven
{
	public delegate void SimpleDismissHandler();
}
