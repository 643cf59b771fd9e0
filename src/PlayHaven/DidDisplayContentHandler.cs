/*
 * Callback that takes only the id of the request that displayed content.
 */
namespace PlayHaven
{
	public delegate void DidDisplayContentHandler(int requestId);
}
