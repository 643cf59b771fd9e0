/*
 * Callback that takes only the id of the request that succeeded.
 */
namespace PlayHaven
{
	public delegate void SuccessHandler(int requestId);
}
