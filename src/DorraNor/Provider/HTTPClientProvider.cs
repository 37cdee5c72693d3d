/*
 * Lazily creates one shared HttpClient on first request and returns that same instance afterwards.
 */
namespace DorraNor.Provider
{
    public class HTTPClientProvider
    {
        static HttpClient? httpClient;

        public static HttpClient? GetInstance()
        {
            httpClient ??= new HttpClient();  // if null, create new instance

            return httpClient;
        }
    }
}
