/*
 * Callback giving a request id and that request's badge string.
 */
namespace PlayHaven
{
	public delegate void BadgeUpdateHandler(int requestId, string badge);
}
