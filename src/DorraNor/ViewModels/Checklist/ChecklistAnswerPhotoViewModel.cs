/*
 * Holds one checklist answer photo record as bindable properties. Update copies each field of a
 * ChecklistAnswerPhotoModel into the matching property. GetData builds a fresh model from the
 * current values, so the same eight fields make the round trip. Every setter stores the value and
 * calls OnPropertyChanged only when the new value differs. Because of this, calling Update again
 * with the same data raises no notifications.
 */
using RennoNia.Models.Checklist;

namespace DorraNor.ViewModels.Checklist
{
    public class ChecklistAnswerPhotoViewModel : ViewModelBase
    {
        #region [ data models ]

        /// <summary>
        /// Within this class, each backing field is written only by its property's setter, so every
        /// change passes through the notification check.
        /// </summary>
        private int? checklistPhotoId;      
        private int? checklistId;
        private int? checklistSectionId;       
        private int? checklistAnswerId;
        private string fileName;
        private string azureStorageLink;
        private int? fileSize;
        private string dateTimeUploaded;
        /// <summary>
        /// photoLoading has no counterpart on the model, so Update leaves it alone and GetData
        /// drops it.
        /// </summary>
        private bool photoLoading;

        #endregion

        #region [ methods ]

        /// <summary>
        /// Until Update runs, every nullable field is null and PhotoLoading is false.
        /// </summary>
        public ChecklistAnswerPhotoViewModel()
        {
            
        }

        /// <summary>
        /// Assigns through the properties rather than the fields, so each value that actually
        /// changes raises its own notification. A null model throws at the first read. PhotoLoading
        /// is not reset, so a loading flag stays set across a refresh.
        /// </summary>
        public void Update(ChecklistAnswerPhotoModel model)
        {
            ChecklistPhotoId = model.ChecklistPhotoId;
            ChecklistId = model.ChecklistId;
            ChecklistSectionId  = model.ChecklistSectionId;          
            ChecklistAnswerId = model.ChecklistAnswerId;
            FileName = model.FileName;
            AzureStorageLink = model.AzureStorageLink;
            FileSize = model.FileSize;
            DateTimeUploaded = model.DateTimeUploaded;
        }

        /// <summary>
        /// Builds a new model on each call, so later edits to this view model do not alter a model
        /// already returned.
        /// </summary>
        public ChecklistAnswerPhotoModel GetData()
        {
            return new ChecklistAnswerPhotoModel
            {
                ChecklistPhotoId = ChecklistPhotoId,               
                ChecklistId = ChecklistId,
                ChecklistSectionId = ChecklistSectionId,               
                ChecklistAnswerId = ChecklistAnswerId,
                FileName = FileName,
                AzureStorageLink = AzureStorageLink,
                FileSize = FileSize,
                DateTimeUploaded = DateTimeUploaded
            };
        }


        #endregion

        #region [ properties ]



        public int? ChecklistPhotoId
        {
            get => checklistPhotoId;

            set
            {
                // Lifted nullable comparison: going from null to 5 counts as a change and notifies
                // once, while setting 5 or null again raises nothing.
                if (checklistPhotoId != value)
                {
                    checklistPhotoId = value;
                    OnPropertyChanged(nameof(ChecklistPhotoId));
                }
            }
        }

        public int? ChecklistId
        {
            get => checklistId;

            set
            {
                if (checklistId != value)
                {
                    checklistId = value;
                    OnPropertyChanged(nameof(ChecklistId));
                }
            }
        }

        public int? ChecklistSectionId
        {
            get => checklistSectionId;

            set
            {
                if (checklistSectionId != value)
                {
                    checklistSectionId = value;
                    OnPropertyChanged(nameof(ChecklistSectionId));
                }
            }
        }
      

        public int? ChecklistAnswerId
        {
            get => checklistAnswerId;

            set
            {
                if (checklistAnswerId != value)
                {
                    checklistAnswerId = value;
                    OnPropertyChanged(nameof(ChecklistAnswerId));
                }
            }
        }

        public string FileName
        {
            get => fileName;

            set
            {
                // String inequality compares contents ordinally, so a name that differs only in
                // letter case still counts as a change and notifies.
                if (fileName != value)
                {
                    fileName = value;
                    OnPropertyChanged(nameof(FileName));
                }
            }
        }

        public string AzureStorageLink
        {
            get => azureStorageLink;

            set
            {
                if (azureStorageLink != value)
                {
                    azureStorageLink = value;
                    OnPropertyChanged(nameof(AzureStorageLink));
                }
            }
        }

        public int? FileSize
        {
            get => fileSize;

            set
            {
                if (fileSize != value)
                {
                    fileSize = value;
                    OnPropertyChanged(nameof(FileSize));
                }
            }
        }

        public string DateTimeUploaded
        {
            get => dateTimeUploaded;

            set
            {
                if (dateTimeUploaded != value)
                {
                    dateTimeUploaded = value;
                    OnPropertyChanged(nameof(DateTimeUploaded));
                }
            }
        }

        public bool PhotoLoading
        {
            get => photoLoading;

            set
            {
                // Only a real flip of the flag notifies, so setting true twice in a row raises one
                // notification.
                if (photoLoading != value)
                {
                    photoLoading = value;
                    OnPropertyChanged(nameof(PhotoLoading));
                }
            }
        }


        #endregion

    }
}
