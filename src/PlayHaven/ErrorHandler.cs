/*
 * Callback that passes a request id together with its Error value.
 */
namespace PlayHaven
{
	public delegate void ErrorHandler(int requestId, Error error);
}
