// Stands in for the company's API server: the Shift and SMS controllers' endpoints.
namespace ApiServer
{
    public static partial class Server
    {
        static void MapShift(WebApplication app, Store store)
        {
        }
    }
}
