/*
 * Role name constants; being const, their values are copied at compile time into any assembly that
 * uses them.
 */
namespace RennoNia.Models.Core
{
    public class Roles
    {
        public const string ShopStewardReadOnly = "ShopStewardReadOnly";
        public const string Staff = "Staff";
        public const string TrafficController = "TrafficController";
        public const string Admin = "Admin";
        public const string Accounts = "Accounts";
    }
}
