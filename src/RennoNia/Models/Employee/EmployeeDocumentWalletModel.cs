/*
 * Wraps the list of document items that makes up an employee's document wallet.
 */
using System.Collections.Generic;
using RennoNia.Models.Core;

namespace RennoNia.Models.Employee
{
    public class EmployeeDocumentWalletModel
    {
        public List<DocumentItem> Documents { get; set; }
    }
}
