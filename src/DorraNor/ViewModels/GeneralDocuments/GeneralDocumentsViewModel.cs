/*
 * Browses a server-held folder tree of general documents and lets the user view, open in another
 * app or save a listed document. FolderPath holds the path of the listed folder from the root, and
 * CurrentFolder a folder name; GetGeneralDocuments joins a child name onto FolderPath, fetches
 * that folder and commits both values only on success. Navigation goes down by passing a folder
 * name, or up by rewriting FolderPath before refetching and restoring it when the fetch leaves a
 * message. Document commands download into a cache subtree that mirrors FolderPath, reusing a file
 * already there. The inherited Busy flag guards fetches and is also held during downloads.
 */
using MvvmHelpers;
using System.Windows.Input;
using RennoNia.Models;
using RennoNia.Models.Core;
using DorraNor.ApplicationModule;
using DorraNor.ViewModels;

namespace DorraNor.ViewModels.GeneralDocuments
{
    public class GeneralDocumentsViewModel:ViewModelBase
    {
        private string searchText;
        private string currentFolder;
        /// <summary>
        /// Joined path from the root to the listed folder, empty at the root; for example Reports
        /// then Q1 gives Reports/Q1 with the platform separator. It also names the cache subfolder
        /// and is sent with every download request.
        /// </summary>
        private string folderPath;
        private ObservableRangeCollection<DocumentItem> documents;
        private readonly ApplicationContext applicationContext;
        private ICommand viewDocumentCommand;
        private ICommand openDocumentInAppCommand;
        private ICommand saveDocumentCommand;
        private ICommand loadNextFolderContentCommand;
        private ICommand loadPreviousFolderContentCommand;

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
        public string CurrentFolder
        {
            get => currentFolder;
            set
            {
                if (string.Equals(currentFolder, value, StringComparison.Ordinal))
                    return;
                currentFolder = value;
                OnPropertyChanged();
            }
        }
        public string FolderPath
        {
            get => folderPath;
            set
            {
                if (string.Equals(folderPath, value, StringComparison.Ordinal))
                    return;
                folderPath = value;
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
        public ICommand LoadNextFolderContentCommand
        {
            get => loadNextFolderContentCommand;
            set
            {
                if (Equals(loadNextFolderContentCommand, value))
                    return;
                loadNextFolderContentCommand = value;
                OnPropertyChanged();
            }
        }
        public ICommand LoadPreviousFolderContentCommand
        {
            get => loadPreviousFolderContentCommand;
            set
            {
                if (Equals(loadPreviousFolderContentCommand, value))
                    return;
                loadPreviousFolderContentCommand = value;
                OnPropertyChanged();
            }
        }
        #endregion Properties
        public GeneralDocumentsViewModel()
        {
            applicationContext = new ApplicationContext();
            Initialise();
        }
        public override async void OnLoad()
        {
            base.OnLoad();
            // An empty name joins to FolderPath itself, so this lists the root on first load, or
            // the folder FolderPath already names on a later load; the list stays empty if the
            // fetch does not succeed.
            Documents.Clear();
            await GetGeneralDocuments(string.Empty);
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
            CurrentFolder = string.Empty;
            FolderPath = string.Empty;
            RegisterCommands();
        }
        public async Task GetGeneralDocuments(string folderName)
        {
            ClearMessage();
            // The message is cleared before the Busy check, so a call made during a fetch or
            // download clears it and then returns without fetching.
            if (Busy)return;

            if (IsConnected)
            {
                Busy = true;
                // Path.Join adds one separator and returns the other part when either is empty:
                // empty plus Reports gives Reports, Reports plus Q1 gives Reports/Q1, and Reports
                // plus an empty name stays Reports.
                string newFolderPath = Path.Join(FolderPath, folderName);
                APIResult<FolderContents> result = await applicationContext.employeeController.GetGeneralDocuments(newFolderPath);
                if (result.IsSuccess)
                {
                    // Committed only after success, so a failed or offline fetch leaves FolderPath
                    // and CurrentFolder as they were before this call.
                    CurrentFolder = folderName;
                    FolderPath = newFolderPath;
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
        private void Update(FolderContents model)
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
            // Each folder's files are cached under its own path, so same-named files of two
            // folders stay apart. GetFullPath resolves ".." segments. A rooted folder path or
            // filename replaces the cache directory entirely in Path.Combine. The check below
            // catches both cases.
            string filePath = Path.GetFullPath(Path.Combine(cacheDirectory, FolderPath, filename));
            // With FolderPath Reports/Q1 and filename a.pdf the file is cache/Reports/Q1/a.pdf and
            // passes; a filename of ../../../x resolves beside the cache directory and returns
            // empty.
            if (!filePath.StartsWith(cacheDirectory + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            {
                SetMessage("Invalid document. Document does not exist.", true);
                Busy = false;
                return string.Empty;
            }

            // A cached file is returned without any server call, so each folder and name pair is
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
                FolderPath = FolderPath,
                DocumentName = filename
            };
            APIResult<byte[]> downloadResult = await applicationContext.employeeController.DownloadGeneralDocument(request);
            if (downloadResult.IsSuccess)
            {
                if (downloadResult.Model != null)
                {
                    try
                    {
                        // WriteAllBytes does not create directories, so the folder subtree under
                        // the cache is made first; CreateDirectory does nothing if it already
                        // exists.
                        Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                        File.WriteAllBytes(filePath, downloadResult.Model);
                        downloadedFilePath = filePath;
                    }
                    catch (System.Exception exception)
                    {
                        // A partly written file is not left to be reused as the document.
                        if (File.Exists(filePath)) File.Delete(filePath);
                        SetMessage("Failed to save file. " + exception.Message, true);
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
            // All three document commands share one pattern: clear the message, get a local path
            // from DownloadDocument, and act only on a non-empty path.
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
            // Taps are ignored while Busy so a second navigation cannot start mid-fetch; an empty
            // name is skipped because joining it would only refetch the current folder.
            LoadNextFolderContentCommand = new Command<string>(async (folderName) =>
            {
                if (Busy)
                    return;

                ClearMessage();
                if (!string.IsNullOrEmpty(folderName))
                {
                    await GetGeneralDocuments(folderName);
                }
            });
            // GetGeneralDocuments only appends a name to FolderPath, so going up sets FolderPath
            // to the grandparent first and passes the parent's name as the child to append.
            LoadPreviousFolderContentCommand = new Command(async () =>
            {
                // Checked here as well as inside GetGeneralDocuments: that method clears the
                // message and returns when Busy, so FolderPath would already be rewritten while
                // Message stays empty and the restore below would not run.
                if (Busy)
                    return;

                ClearMessage();
                if (!string.IsNullOrEmpty(FolderPath))
                {
                    // A failed fetch leaves the old listing on screen, so its path is put back.
                    string folderPath = FolderPath, currentFolder = CurrentFolder;
                    // Trailing separators are removed so GetDirectoryName drops the last real
                    // segment; a path made only of separators trims to empty and nothing is
                    // fetched.
                    string parentFolderPath = FolderPath.TrimEnd(Path.DirectorySeparatorChar);
                    if (!string.IsNullOrEmpty(parentFolderPath))
                    {
                        // Reports/Q1/Jan: the parent is Reports/Q1, FolderPath becomes Reports and
                        // CurrentFolder Q1, and the fetch joins them to list Reports/Q1.
                        // Reports/Q1: the parent is Reports, GetDirectoryName gives an empty
                        // FolderPath, and the fetch lists Reports.
                        if (parentFolderPath.Contains(Path.DirectorySeparatorChar))
                        {
                            parentFolderPath = Path.GetDirectoryName(parentFolderPath);
                            FolderPath = Path.GetDirectoryName(parentFolderPath) ?? string.Empty;
                            CurrentFolder = Path.GetFileName(parentFolderPath);
                            await GetGeneralDocuments(Path.GetFileName(parentFolderPath));
                        }
                        else
                        {
                            // A single segment such as Reports has the root as parent, which is
                            // fetched with an empty FolderPath and an empty name.
                            FolderPath = string.Empty;
                            CurrentFolder = string.Empty;
                            await GetGeneralDocuments(string.Empty);
                        }
                    }
                    // GetGeneralDocuments clears Message on entry, so any message now was set
                    // during this fetch, by the no-connection branch or the error handler.
                    if (!string.IsNullOrEmpty(Message))
                    {
                        FolderPath = folderPath;
                        CurrentFolder = currentFolder;
                    }
                }
            });
        }
    }
}
