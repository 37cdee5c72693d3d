/*
 * Declares one method that opens a file given by its URL.
 */
namespace DorraNor.Providers
{
	public interface IPlatformFileProvider
	{
		void OpenFileUrl(string url);
	}
}
