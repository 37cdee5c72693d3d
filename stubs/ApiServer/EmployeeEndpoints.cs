// Stands in for the company's API server: the Employee controller's endpoints.
namespace ApiServer
{
    public static partial class Server
    {
        static void MapEmployee(WebApplication app, Store store)
        {
        }
    }
}
