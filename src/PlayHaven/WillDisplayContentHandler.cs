/*
 * Callback taking the id of the request that is about to display content.
 */
namespace PlayHaven
{
	public delegate void WillDisplayContentHandler(int requestId);
}
