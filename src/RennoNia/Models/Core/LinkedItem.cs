/*
 * Reference to an entity: nullable Id, Name, Entity and a Signature string.
 */
namespace RennoNia.Models.Core
{
    public class LinkedItem
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Entity { get; set; }
        public string Signature { get; set; }
    }
}
