// Stands in for the company's API server: the Checklist controller's endpoints.
namespace ApiServer
{
    public static partial class Server
    {
        static void MapChecklist(WebApplication app, Store store)
        {
        }
    }
}
