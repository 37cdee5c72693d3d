/*
 * Request and response shapes for listing one employee's messages and acknowledging a single
 * message by its id.
 */
using System;
using System.Collections.Generic;

namespace RennoNia.Models.SMS
{
    public class EmployeeSMSRequest
    {
        /// <summary>
        /// Nullable, so the request can be built without an employee id.
        /// </summary>
        public int? EmployeeId { get; set; }
    }

    /// <summary>
    /// The messages sent to one employee.
    /// </summary>
    public class EmployeeSMSModel
    {
        public List<SMSModel> SMSes { get; set; }
    }

    public class SMSModel
    {
        public int SMSId { get; set; }
        public DateTime? SendDateTime { get; set; }
        public string MessageType { get; set; }
        public string SMS { get; set; }
        public bool RequiresAcknowledgement { get; set; }
        public bool Acknowledged { get; set; }
        public DateTime? AcknowledgedDateTime { get; set; }
    }

    /// <summary>
    /// Names the message by the SMSId taken from an SMSModel in the list.
    /// </summary>
    public class AcknowledgeSMSRequest
    {
        public int SMSId { get; set; }
    }

    /// <summary>
    /// ErrorMessage says why a message was not acknowledged.
    /// </summary>
    public class AcknowledgeSMSResponse
    {
        public bool Acknowledged { get; set; }
        public string ErrorMessage { get; set; }
    }
}
