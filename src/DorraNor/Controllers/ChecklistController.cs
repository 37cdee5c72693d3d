using RennoNia.Models;
using RennoNia.Models.Checklist;
using RennoNia.Models.Core;
using RennoNia.Models.Document;
using DorraNor.ApplicationModule;

namespace DorraNor.Controllers
{
    /// <summary>
    /// Typed client for the "Checklist" API: general and shift checklists, their photos,
    /// drawings and documents.
    /// </summary>
    public class ChecklistController : BaseController
    {
        public ChecklistController(IApplicationContext applicationContext) : base("Checklist", applicationContext)
        {

        }

        public async Task<APIResult<GeneralChecklistModel>> GeneralChecklistModel(GeneralChecklistRequest request)
        {
            return await ExecutePostAPIAction<GeneralChecklistModel>("GeneralChecklistModel", request);
        }

        /// <summary>
        /// Templates that can be started at the depot given by the request's Id.
        /// </summary>
        public async Task<APIResult<List<PhraseItemModel>>> GeneralChecklistTemplates(LinkedItem request)
        {
            return await ExecutePostAPIAction<List<PhraseItemModel>>("GeneralChecklistTemplates", request);
        }

        public async Task<APIResult<List<ChecklistItemModel>>> GeneralChecklistItems()
        {
            return await ExecutePostAPIAction<List<ChecklistItemModel>>("GeneralChecklistItems", null);
        }

        /// <summary>
        /// The returned item carries the new checklist's id.
        /// </summary>
        public async Task<APIResult<ChecklistItemModel>> CreateShiftCheckList(CreateChecklistRequest request)
        {
            return await ExecutePostAPIAction<ChecklistItemModel>("CreateShiftCheckList", request);
        }

        public async Task<APIResult<bool>> DeleteChecklist(LinkedItem request)
        {
            return await ExecutePostAPIAction<bool>("DeleteChecklist", request);
        }

        public async Task<APIResult<ChecklistEntryModel>> GetChecklist(ChecklistEntryRequest request)
        {
            return await ExecutePostAPIAction<ChecklistEntryModel>("GetChecklist", request);
        }

        /// <summary>
        /// Returns the checklist as saved, so the screen can show the ids given to new answers.
        /// </summary>
        public async Task<APIResult<ChecklistEntryModel>> SaveCheckList(SaveChecklistRequest request)
        {
            return await ExecutePostAPIAction<ChecklistEntryModel>("SaveCheckList", request);
        }

        public async Task<APIResult<bool>> SubmitCheckList(SubmitChecklistRequest request)
        {
            return await ExecutePostAPIAction<bool>("SubmitCheckList", request);
        }

        public async Task<APIResult<bool>> DeleteChecklistSection(DeleteChecklistSectionRequest request)
        {
            return await ExecutePostAPIAction<bool>("DeleteChecklistSection", request);
        }

        public async Task<APIResult<bool>> DeleteChecklistPhoto(DeleteChecklistPhotoRequest request)
        {
            return await ExecutePostAPIAction<bool>("DeleteChecklistPhoto", request);
        }

        /// <summary>
        /// Sent as multipart form data; the request's Parameters name the checklist.
        /// </summary>
        public async Task<APIResult<FileUploadResult>> UploadChecklistPhoto(FileUploadRequest request)
        {
            return await ExecuteFileUpload<FileUploadResult>("UploadChecklistPhoto", request);
        }

        public async Task<APIResult<FileUploadResult>> UploadChecklistAnswerDrawingImage(FileUploadRequest request)
        {
            return await ExecuteFileUpload<FileUploadResult>("UploadChecklistAnswerDrawingImage", request);
        }

        public async Task<APIResult<byte[]>> GetChecklistDrawingImage(DrawingImageRequest request)
        {
            return await ExecutePostAPIAction<byte[]>("GetChecklistDrawingImage", request);
        }

        public async Task<APIResult<byte[]>> DownloadChecklistQuestionDocument(DownloadDocumentRequest request)
        {
            return await ExecutePostAPIAction<byte[]>("DownloadChecklistQuestionDocument", request);
        }

        /// <summary>
        /// The checklist's report, as bytes like the other downloads.
        /// </summary>
        public async Task<APIResult<byte[]>> DownloadChecklistDocument(DownloadDocumentRequest request)
        {
            return await ExecutePostAPIAction<byte[]>("DownloadChecklistDocument", request);
        }
    }
}
