/*
 * Callback that takes only the id of the completed request.
 */
namespace PlayHaven
{
	public delegate void RequestCompletedHandler(int requestId);
}
