/*
 * Returns a Stream for a given name.
 */
using System.IO;

namespace Zenmetor.Localization
{
	public interface IStreamGetter
	{
		Stream GetStream(string name);
	}
}
