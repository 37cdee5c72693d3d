/*
 * Keeps the photos shown for a checklist answer and deletes them one at a time through the
 * checklist API. The constructor starts the collection empty, and DeletePhoto removes an item only
 * after the server confirms. It shares the Busy flag and message area from ViewModelBase with the
 * rest of the screen.
 */
using System.Threading.Tasks;
using DorraNor.ApplicationModule;
using RennoNia.Models.Checklist;
using MvvmHelpers;

namespace DorraNor.ViewModels.Checklist
{
    public class ChecklistPhotoViewerViewModel : ViewModelBase
    {

        #region Members

        private readonly ApplicationContext applicationContext;

        #endregion

        #region Properties

        private ObservableRangeCollection<ChecklistAnswerPhotoViewModel> _checkListPhotos;
        public ObservableRangeCollection<ChecklistAnswerPhotoViewModel> ChecklistPhotos
        {
            get { return _checkListPhotos; }
            set
            {
                if (Equals(_checkListPhotos, value)) return;
                _checkListPhotos = value;
                OnPropertyChanged(nameof(ChecklistPhotos));
            }
        }

        #endregion

        #region Constructor

        public ChecklistPhotoViewerViewModel()
        {
            applicationContext = new ApplicationContext();
            Initialise();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The photo's ChecklistId must have a value, since reading .Value on a null int? throws
        /// InvalidOperationException.
        /// </summary>
        public async Task DeletePhoto(ChecklistAnswerPhotoViewModel photo)
        {
            ClearMessage();

            // A second tap while a request is running is dropped rather than queued.
            if (Busy)
                return;

            if (IsConnected)
            {
                Busy = true;

                var request = new DeleteChecklistPhotoRequest()
                {
                    CheckListId = photo.ChecklistId.Value,
                    ChecklistPhotoId = photo.ChecklistPhotoId,
                    FileName = photo.FileName
                };

                var response = await applicationContext.checklistController.DeleteChecklistPhoto(request);
                if (response.IsSuccess)
                {
                    // The list changes only on success, so a failed delete leaves the photo on
                    // screen and the error is reported by HandleAPIError.
                    ChecklistPhotos.Remove(photo);
                }
                else
                {
                    HandleAPIError(response.ScriptException);
                }

                Busy = false;
            }
            else
            {
                SetMessage("Network connection required.", true);
            }
        }

        private void Initialise()
        {
            ChecklistPhotos = new ObservableRangeCollection<ChecklistAnswerPhotoViewModel>();
        }

        #endregion

    }
}
