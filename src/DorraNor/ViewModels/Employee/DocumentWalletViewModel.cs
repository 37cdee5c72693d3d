/*
 * Loads an employee document wallet from the server into a bindable list and lets the user view,
 * open in another app or save any listed document. OnLoad empties Documents and fetches the wallet
 * through applicationContext, and Update puts the returned items into SourceDocuments and
 * Documents. Each of the three commands first runs DownloadDocument, which maps the name to a file
 * in the app cache, reuses that file if present or else downloads and writes it, and then passes
 * the path to the matching base-class action. The inherited Busy flag is shared, so a wallet fetch
 * asked for during a download is skipped.
 */
using MvvmHelpers;
using System.Windows.Input;
using RennoNia.Models;
using RennoNia.Models.Core;
using RennoNia.Models.Employee;
using DorraNor.ApplicationModule;
using DorraNor.ViewModels;

namespace DorraNor.ViewModels.Employee
{
    public class DocumentWalletViewModel:ViewModelBase
    {
        private string searchText;
        private ObservableRangeCollection<DocumentItem> documents;
        private readonly ApplicationContext applicationContext;
        private ICommand viewDocumentCommand;
        private ICommand openDocumentInAppCommand;
        private ICommand saveDocumentCommand;

        #region Properties
        /// <summary>
        /// Replaced rather than filled by Update: it becomes the very list the server model
        /// returned, while Documents gets the same items added to its own collection.
        /// </summary>
        public List<DocumentItem> SourceDocuments { get; set; }
        public string SearchText
        {
            get => searchText;
            set
            {
                // Ordinal comparison makes a change in letter case alone count as a change, and
                // setting an equal value raises no PropertyChanged.
                if (string.Equals(searchText, value, StringComparison.Ordinal))
                    return;
                searchText = value;
                OnPropertyChanged();
            }
        }
        public ObservableRangeCollection<DocumentItem> Documents
        {
            get => documents;
            set
            {
                if (Equals(documents, value))
                    return;
                documents = value;
                OnPropertyChanged();
            }
        }
        public ICommand ViewDocumentCommand
        {
            get => viewDocumentCommand;
            set
            {
                if (Equals(viewDocumentCommand, value))
                    return;
                viewDocumentCommand = value;
                OnPropertyChanged();
            }
        }
        public ICommand OpenDocumentInAppCommand
        {
            get => openDocumentInAppCommand;
            set
            {
                if (Equals(openDocumentInAppCommand, value))
                    return;
                openDocumentInAppCommand = value;
                OnPropertyChanged();
            }
        }
        public ICommand SaveDocumentCommand
        {
            get => saveDocumentCommand;
            set
            {
                if (Equals(saveDocumentCommand, value))
                    return;
                saveDocumentCommand = value;
                OnPropertyChanged();
            }
        }
        #endregion Properties
        public DocumentWalletViewModel()
        {
            applicationContext = new ApplicationContext();
            Initialise();
        }
        public override async void OnLoad()
        {
            base.OnLoad();
            // Emptied before the fetch so the previous listing is not shown while loading; if the
            // fetch does not succeed, the list stays empty.
            Documents.Clear();
            await GetEmployeeDocumentWalletModel();
        }
        public override void OnUnload()
        {
            base.OnUnload();
        }
        private void Initialise()
        {
            SourceDocuments = new List<DocumentItem>();
            Documents = new ObservableRangeCollection<DocumentItem>();
            SearchText = string.Empty;
            RegisterCommands();
        }

        public async Task GetEmployeeDocumentWalletModel()
        {
            // The message is cleared before the Busy check, so an earlier error disappears even
            // when this call is skipped.
            ClearMessage();
            // DownloadDocument also sets Busy, so a wallet fetch requested while a document
            // downloads returns without fetching.
            if (Busy) return;

            if (IsConnected)
            {
                Busy = true;
                APIResult<EmployeeDocumentWalletModel> result = await applicationContext.employeeController.EmployeeDocumentWallet();
                if (result.IsSuccess)
                {
                    Update(result.Model);
                }
                else
                {
                    HandleAPIError(result.ScriptException);
                }
                Busy = false;
            }
            else
            {
                SetMessage("Network connection required.", true);
            }
        }
        private void Update(EmployeeDocumentWalletModel model)
        {
            SearchText = string.Empty;
            SourceDocuments = model.Documents;

            // ReplaceRange swaps the contents of the existing collection instance, so anything
            // bound to Documents keeps its reference and sees the new items.
            Documents.ReplaceRange(model.Documents);
        }
        private async Task<string> DownloadDocument(string filename)
        {
            Busy = true;
            // The resolved, separator-trimmed cache path is the prefix for the check below, which
            // appends exactly one separator so a sibling such as cache2 cannot pass as inside
            // cache.
            string cacheDirectory = Path.TrimEndingDirectorySeparator(Path.GetFullPath(FileSystem.CacheDirectory));
            string filePath = Path.GetFullPath(Path.Combine(cacheDirectory, filename));
            // With cache /data/cache, a.pdf gives /data/cache/a.pdf and passes; ../a.pdf resolves
            // to /data/a.pdf and an empty name to /data/cache itself, and both return empty.
            if (!filePath.StartsWith(cacheDirectory + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            {
                SetMessage("Invalid document. Document does not exist.", true);
                Busy = false;
                return string.Empty;
            }

            // A file already in the cache is returned without any server call, so each name is
            // downloaded only while no cached file exists for it.
            if (File.Exists(filePath))
            {
                Busy = false;
                return filePath;
            }
            // Stays empty on every failure branch; callers treat an empty return as nothing to do,
            // since the message was already set.
            string downloadedFilePath = string.Empty;
            RennoNia.Models.Document.DownloadDocumentRequest request = new RennoNia.Models.Document.DownloadDocumentRequest
            {
                DocumentName = filename
            };
            APIResult<byte[]> downloadResult = await applicationContext.employeeController.DownloadEmployeeWalletDocument(request);
            if (downloadResult.IsSuccess)
            {
                if (downloadResult.Model != null)
                {
                    try
                    {
                        File.WriteAllBytes(filePath, downloadResult.Model);
                        downloadedFilePath = filePath;
                    }
                    catch (System.Exception exception)
                    {
                        // A partly written file is not left to be reused as the document.
                        if (File.Exists(filePath)) File.Delete(filePath);
                        SetMessage("Failed to save file. "+ exception.Message, true);
                    }
                }
                else
                {
                    SetMessage("Invalid document. Document does not exist.", true);
                }
            }
            else
            {
                HandleAPIError(downloadResult.ScriptException);
            }
            Busy = false;
            
            return downloadedFilePath;
        }
        private void RegisterCommands()
        {
            // All three commands share one pattern: clear the message, get a local path from
            // DownloadDocument, and act only on a non-empty path.
            ViewDocumentCommand = new Command<string>(async (filename) =>
            {
                ClearMessage();
                string path = await DownloadDocument(filename);
                if (!string.IsNullOrEmpty(path))
                {
                    await OpenDocument(path);
                }
            });
            OpenDocumentInAppCommand = new Command<string>(async (filename) =>
            {
                ClearMessage();
                string path = await DownloadDocument(filename);
                if (!string.IsNullOrEmpty(path))
                {
                    await OpenDocumentInApp(path);
                }
            });
            SaveDocumentCommand = new Command<string>(async (filename) =>
            {
                ClearMessage();
                string path = await DownloadDocument(filename);
                if (!string.IsNullOrEmpty(path))
                {
                    await SaveFile(path);
                }
            });
        }
    }
}
