using System;

namespace RennoNia.Models.Shift.Docket
{
    /// <summary>
    /// Supervisor sign-off: a name with a signature or verbal approval, or, when the supervisor is
    /// not available, an approval code and reason. ApprovedDateTime is UTC.
    /// </summary>
    public class ShiftDocketApprovalRequest
    {
        public int ShiftDocketId { get; set; }
        public bool SupervisorNotAvailable { get; set; }
        public string ApprovedBy { get; set; }
        public string SupervisorEmail { get; set; }
        public bool VerbalApproval { get; set; }
        public string SignatureNotAvailableReason { get; set; }
        public byte[] Signature { get; set; }
        public byte? Rating { get; set; }
        public string RatingComments { get; set; }
        public string ApprovalCode { get; set; }
        public string NotAvailableReason { get; set; }
        public DateTime ApprovedDateTime { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public string Address { get; set; }
    }
}
