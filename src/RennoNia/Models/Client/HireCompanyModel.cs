/*
 * A hire company with its short id, name and flags for supplying employees, vehicles and arrow
 * boards.
 */
namespace RennoNia.Models.Client
{
    public class HireCompanyModel
    {
        public short HireCompanyId { get; set; }
        public string HireCompany { get; set; }
        public bool SupplyEmployees { get; set; }
        public bool SupplyVehicles { get; set; }
        public bool SupplyArrowBoards { get; set; }
    }
}
