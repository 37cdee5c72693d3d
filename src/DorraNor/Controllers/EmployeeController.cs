/*
 * Wraps the server's Employee actions: leave entries, the document wallet and general documents,
 * work times and availability. Each method passes an action name and its request to the
 * BaseController helpers, set up with the name "Employee" and the given application context, and
 * returns the helper's APIResult unchanged. Most calls are POSTs; GetGeneralDocuments and
 * GetEmployeeAvailability use GET.
 */
using RennoNia.Models;
using RennoNia.Models.Core;
using RennoNia.Models.Document;
using RennoNia.Models.Employee;
using RennoNia.Models.Employee.Availability;
using DorraNor.ApplicationModule;

namespace DorraNor.Controllers
{
    public class EmployeeController : BaseController
    {
        public EmployeeController(IApplicationContext applicationContext) : base("Employee", applicationContext)
        {

        }

        /// <summary>
        /// Fetches the EmployeeLeaveEntryModel for the given LinkedItem; the item list, save and
        /// delete below are separate actions.
        /// </summary>
        public async Task<APIResult<EmployeeLeaveEntryModel>> EmployeeLeaveEntryModel(LinkedItem request)
        {
            return await ExecutePostAPIAction<EmployeeLeaveEntryModel>("EmployeeLeaveEntryModel", request);
        }

        public async Task<APIResult<List<EmployeeLeaveItem>>> EmployeeLeaveItems(LinkedItem request)
        {
            return await ExecutePostAPIAction<List<EmployeeLeaveItem>>("EmployeeLeaveItems", request);
        }

        public async Task<APIResult<bool>> SaveEmployeeLeave(EmployeeLeaveRequest request)
        {
            return await ExecutePostAPIAction<bool>("SaveEmployeeLeave", request);
        }

        /// <summary>
        /// Delete identifies the leave by a LinkedItem alone, while save sends a full
        /// EmployeeLeaveRequest.
        /// </summary>
        public async Task<APIResult<bool>> DeleteEmployeeLeave(LinkedItem request)
        {
            return await ExecutePostAPIAction<bool>("DeleteEmployeeLeave", request);
        }

        /// <summary>
        /// Passes null as the request, so this action receives no request object.
        /// </summary>
        public async Task<APIResult<EmployeeDocumentWalletModel>> EmployeeDocumentWallet()
        {
            return await ExecutePostAPIAction<EmployeeDocumentWalletModel>("EmployeeDocumentWallet", null);
        }

        /// <summary>
        /// folderPath travels as the single query parameter of a GET rather than in a body.
        /// </summary>
        public async Task<APIResult<FolderContents>> GetGeneralDocuments(string folderPath)
        {
            var parameters = new Dictionary<string, string>()
            {
                { "folderPath", folderPath }
            };
            return await ExecuteGetAPIAction<FolderContents>("GetGeneralDocuments", parameters);
        }

        /// <summary>
        /// Wallet and general documents share DownloadDocumentRequest but go to different actions;
        /// the file comes back as the byte[] Model.
        /// </summary>
        public async Task<APIResult<byte[]>> DownloadEmployeeWalletDocument(DownloadDocumentRequest request)
        {
            return await ExecutePostAPIAction<byte[]>("DownloadEmployeeWalletDocument", request);
        }

        public async Task<APIResult<byte[]>> DownloadGeneralDocument(DownloadDocumentRequest request)
        {
            return await ExecutePostAPIAction<byte[]>("DownloadGeneralDocument", request);
        }

        public async Task<APIResult<EmployeeWorkTimeModel>> EmployeeWorkTimes(EmployeeWorkTimeRequest request)
        {
            return await ExecutePostAPIAction<EmployeeWorkTimeModel>("EmployeeWorkTimes", request);
        }

        /// <summary>
        /// A GET with no parameters; SaveEmployeeAvailability below posts its own request type.
        /// </summary>
        public async Task<APIResult<EmployeeAvailabilityListModel>> GetEmployeeAvailability()
        {
            return await ExecuteGetAPIAction<EmployeeAvailabilityListModel>("GetEmployeeAvailability", null);
        }

        public async Task<APIResult<SaveEmployeeAvailabilityResponse>> SaveEmployeeAvailability(SaveEmployeeAvailabilityRequest request)
        {
            return await ExecutePostAPIAction<SaveEmployeeAvailabilityResponse>("SaveEmployeeAvailability", request);
        }
    }
}
