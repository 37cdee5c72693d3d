/*
 * Declares one method that returns the application version as a string.
 */
namespace DorraNor.Providers
{
	public interface IApplicationVersionProvider
	{
		string GetVersion();
	}
}
