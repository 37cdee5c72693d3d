/*
 * Role names as strings, each equal to a ShiftRole member name, so ShiftRole.ToString() gives the
 * matching constant.
 */
using Newtonsoft.Json;

namespace RennoNia.Models
{
    public static class ShiftRoleTypes
    {
        public const string Supervisor = "Supervisor";
        public const string TeamLeader = "TeamLeader";
        public const string Controller = "Controller";
    }
}
