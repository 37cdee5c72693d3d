/*
 * Wraps the server's Shift actions: shift lists, confirmation, details, permits, dockets,
 * checklists and shift documents. Every method is a POST through the BaseController helper under
 * the controller name "Shift" and returns its APIResult unchanged. GetApiUrl alone passes
 * Configuration.baseUrl explicitly as the base address; the others leave the base address to the
 * helper.
 */
using System.Threading.Tasks;
using RennoNia.Models;
using RennoNia.Models.Checklist;
using RennoNia.Models.Core;
using RennoNia.Models.Document;
using RennoNia.Models.Shift;
using RennoNia.Models.Shift.Docket;
using RennoNia.Models.User;
using DorraNor.ApplicationModule;

namespace DorraNor.Controllers
{
    public class ShiftController : BaseController
    {
        public ShiftController(IApplicationContext applicationContext) : base("Shift", applicationContext)
        {

        }

        public async Task<APIResult<APIUrlResponse>> GetApiUrl(APIUrlRequest request)
        {
            return await ExecutePostAPIAction<APIUrlResponse>(Configuration.baseUrl, "GetApiUrl", request);
        }

        /// <summary>
        /// Returns a list of ShiftEmployeeModel; linked and past shifts have separate actions with
        /// their own request and model types.
        /// </summary>
        public async Task<APIResult<List<ShiftEmployeeModel>>> GetShifts(ShiftEmployeeRequest request)
        {
            return await ExecutePostAPIAction<List<ShiftEmployeeModel>>("GetShifts", request);
        }

        public async Task<APIResult<LinkedShiftListModel>> GetLinkedShiftList(LinkedShiftListRequest request)
        {
            return await ExecutePostAPIAction<LinkedShiftListModel>("GetLinkedShiftList", request);
        }

        public async Task<APIResult<PastShiftListModel>> PastShiftList(PastShiftListRequest request)
        {
            return await ExecutePostAPIAction<PastShiftListModel>("PastShiftList", request);
        }

        /// <summary>
        /// Confirm and decline take the same request type and differ only in the action name; the
        /// bool Model carries the server's answer.
        /// </summary>
        public async Task<APIResult<bool>> ConfirmShiftEmployee(ShiftEmployeeConfirmationRequest request)
        {
            return await ExecutePostAPIAction<bool>("ConfirmShiftEmployee", request);
        }

        public async Task<APIResult<bool>> DeclineShiftEmployee(ShiftEmployeeConfirmationRequest request)
        {
            return await ExecutePostAPIAction<bool>("DeclineShiftEmployee", request);
        }

        public async Task<APIResult<ShiftDetailsModel>> ShiftDetails(ShiftDetailsRequest request)
        {
            return await ExecutePostAPIAction<ShiftDetailsModel>("ShiftDetails", request);
        }

        /// <summary>
        /// Activate and deactivate likewise share ShiftPermitRequest and differ only by action.
        /// </summary>
        public async Task<APIResult<bool>> ActivateShiftPermit(ShiftPermitRequest request)
        {
            return await ExecutePostAPIAction<bool>("ActivateShiftPermit", request);
        }

        public async Task<APIResult<bool>> DeactivateShiftPermit(ShiftPermitRequest request)
        {
            return await ExecutePostAPIAction<bool>("DeactivateShiftPermit", request);
        }

        /// <summary>
        /// Creating and fetching a docket both turn a ShiftDocketRequest into a ShiftDocketModel;
        /// SaveShiftDocket sends that model back, and ApproveShiftDocket takes a separate approval
        /// request.
        /// </summary>
        public async Task<APIResult<ShiftDocketModel>> CreateShiftAndEmployeeDocket(ShiftDocketRequest request)
        {
            return await ExecutePostAPIAction<ShiftDocketModel>("CreateShiftAndEmployeeDocket", request);
        }

        public async Task<APIResult<ShiftDocketModel>> GetShiftDocket(ShiftDocketRequest request)
        {
            return await ExecutePostAPIAction<ShiftDocketModel>("GetShiftDocket", request);
        }

        public async Task<APIResult<ShiftDocketSaveResponse>> SaveShiftDocket(ShiftDocketModel request)
        {
            return await ExecutePostAPIAction<ShiftDocketSaveResponse>("SaveShiftDocket", request);
        }

        public async Task<APIResult<bool>> ApproveShiftDocket(ShiftDocketApprovalRequest request)
        {
            return await ExecutePostAPIAction<bool>("ApproveShiftDocket", request);
        }

        /// <summary>
        /// Checklist items are fetched by a LinkedItem, as is TakeOverLinkedShiftDocket below.
        /// </summary>
        public async Task<APIResult<List<ChecklistItemModel>>> ChecklistItems(LinkedItem request)
        {
            return await ExecutePostAPIAction<List<ChecklistItemModel>>("ChecklistItems", request);
        }

        /// <summary>
        /// Lists a shift's documents as ShiftDocumentItemModel entries; DownloadShiftDocument
        /// returns one file as a byte[] Model.
        /// </summary>
        public async Task<APIResult<List<ShiftDocumentItemModel>>> ShiftDocuments(ShiftDocumentsRequest request)
        {
            return await ExecutePostAPIAction<List<ShiftDocumentItemModel>>("ShiftDocuments", request);
        }

        public async Task<APIResult<TakeOverShiftDocketResponse>> TakeOverLinkedShiftDocket(LinkedItem request)
        {
            return await ExecutePostAPIAction<TakeOverShiftDocketResponse>("TakeOverLinkedShiftDocket", request);
        }

        public async Task<APIResult<byte[]>> DownloadShiftDocument(DownloadDocumentRequest request)
        {
            return await ExecutePostAPIAction<byte[]>("DownloadShiftDocument", request);
        }

    }
}
