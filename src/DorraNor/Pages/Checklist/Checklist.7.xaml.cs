using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using SkiaSharp;
using System.Windows.Input;
using DorraNor.Helpers.API;
using DorraNor.Helpers.Misc;
using DorraNor.Models.APIModel;
using DorraNor.Models.LocalDBModel;
using DorraNor.Resources.Languages;
using DorraNor.Services;
using DorraNor.Services.Greeting.PlatformSpecific;
using DorraNor.ViewModels.Checklist;
using DorraNor.ViewModels.Phrase;

namespace DorraNor.Pages.Checklist;
#pragma warning disable CA1416
[QueryProperty(nameof(ChecklistId), "checklistId")]
[QueryProperty(nameof(SupervisorTeamLeaderEdit), "supervisorTeamLeaderEdit")]
public partial class Checklist : ContentPage
{
    public ICommand ReviseCommand => new Command<MyChecklistListModel>(Revise);
    public async void Revise(MyChecklistListModel model)
    {
        string[] answerAllParameters =
        {
            ChecklistId.ToString(),
            SupervisorTeamLeaderEdit.ToString(),
            model.EmployeeChecklistId.ToString(),
            model.ChecklistFormId.ToString()
        };
        await Shell.Current.GoToAsync($"{nameof(Checklist)}?checklistId={string.Join(",", answerAllParameters)}");
    }

    public ICommand PreviewCommand => new Command<MyChecklistListModel>(Preview);
    public async void Preview(MyChecklistListModel model)
    {
        try
        {
            _ = UC?.ShowAsync();
            if (Path.GetExtension(model.FileDestination).ToLower() == ".pdf")
            {
                await Shell.Current.GoToAsync($"{nameof(Views.ViewPDF)}?file={model.FileDestination}");
            }
            else
            {
                string[] parameters = { model.FileDestination, model.FilePath };
                await Shell.Current.GoToAsync($"{nameof(ImagePage)}?file={string.Join(",", parameters)}");
            }
        }
        finally
        {
            _ = UC?.HideAsync();
        }
    }

    public ICommand DeleteEmployeeChecklistCommand => new Command<MyChecklistListModel>(DeleteEmployeeChecklist);


    public async void DeleteEmployeeChecklist(MyChecklistListModel model)
    {
        try
        {
            var result = await DisplayAlert(Resources.Strings.CONFIRM, Resources.Strings.CHECKLIST_DELETE_SELECTED, Resources.Strings.YES, Resources.Strings.NO);
            if (result)
            {
                _ = UC?.ShowAsync();

                bool isConnected = Connectivity.NetworkAccess == NetworkAccess.Internet;
                if (!isConnected)
                {
                    await DisplayAlert(Resources.Strings.ERROR, Resources.Strings.NEED_TO_BE_CONNECTED, Resources.Strings.OK);
                    return;
                }

                var empChecklist = await APIHelper.QueryAPIAsync<EmployeeChecklistRequest, Result<EmployeeChecklistRequest>>(
                                    new EmployeeChecklistRequest
                                    {
                                        EmployeeChecklistId = model.EmployeeChecklistId,
                                        SupervisorTeamLeaderEdit = SupervisorTeamLeaderEdit,
                                    }, APIModel.Checklist.Delete);

                if (empChecklist.Success)
                {
                    LocalDB.Instance.ExecuteNonQuery("DELETE FROM EmployeeChecklist WHERE EmployeeChecklistId = @EmployeeChecklistId",
                                                new Dictionary<string, object>
                                                {
                                                    { "@EmployeeChecklistId", model.EmployeeChecklistId }
                                                });
                }

                MyAnsweredChecklistCollection.Remove(model);
                _ = await DisplayAlert(Resources.Strings.CONFIRM, Resources.Strings.CHECKLIST_DELETED_SUCCESSFULLY, Resources.Strings.OK);
            }
        }
        finally
        {
            _ = UC?.HideAsync();
        }
    }

    public ICommand ExportCommand => new Command<MyChecklistListModel>(Export);
    public async void Export(MyChecklistListModel model)
    {
        try
        {
            _ = UC?.ShowAsync();

            await SyncEmployeeChecklist();

            byte[]? fileBytes = null;
            if (Path.GetExtension(model.FileDestination).ToLower() == ".pdf")
            {
                fileBytes = await APIHelper.CreatePdfChecklistFormAPI(new ChecklistRequest
                {
                    FileToken = model.FileToken,
                    EmployeeChecklistId = model.EmployeeChecklistId,
                });
            }
            else
            {
                fileBytes = await APIHelper.CreateImageChecklistFormAPI(new ChecklistRequest
                {
                    FileToken = model.FileToken,
                    EmployeeChecklistId = model.EmployeeChecklistId,
                }, model.FilePath);
            }

            if (fileBytes is null)
            {
                _ = await DisplayAlert(Resources.Strings.CONFIRM, Resources.Strings.EXPORT_CHECKLIST_FAILED, Resources.Strings.OK);
                return;
            }

#if ANDROID
            var directory = Android.OS.Environment.DataDirectory?.AbsolutePath;
            if (directory is null)
            {
                _ = await DisplayAlert(Resources.Strings.CONFIRM, Resources.Strings.EXPORT_CHECKLIST_FAILED, Resources.Strings.OK);
                return;
            }

            string exportPath = Path.Combine(directory, AppConstants.EXPORT_PATH_CHECKLIST);

            if (!Directory.Exists(exportPath))
                _ = Directory.CreateDirectory(exportPath);

            string fileExtension = Path.GetExtension(model.FileDestination).ToLower();
            string fullFilePath = Path.Combine(exportPath, $"{model.SnapshotTitle}_{Path.GetFileNameWithoutExtension(model.FileDestination)}" + fileExtension);

            await File.WriteAllBytesAsync(fullFilePath, fileBytes);

            if (model.FileDestination.Split('.').Last().ToLower() != "pdf")
            {
                using (var memoryStream = new MemoryStream(fileBytes))
                using (var skStream = new SKManagedStream(memoryStream))
                using (var image = SKBitmap.Decode(skStream))
                using (var canvas = new SKCanvas(image))
                {
                    string convertedFilePath = Path.ChangeExtension(fullFilePath, ".pdf");

                    ExportPdfService.SaveBitmapAsPdf(image, convertedFilePath);

                    File.Delete(fullFilePath);
                }
            }

            _ = await DisplayAlert(Resources.Strings.CONFIRM, $"{Resources.Strings.EXPORTED_SUCCESSFULLY_TO} {exportPath}", Resources.Strings.OK);
#endif
        }
        finally
        {
            _ = UC?.HideAsync();
        }
    }

    public ICommand ReloadCommand => new Command(FetchEmployeeChecklist);

    public string? ChecklistId { get; set; }
    public string? SupervisorTeamLeaderEdit { get; set; }

    private async void FetchEmployeeChecklist()
    {
        try
        {
            _ = UC?.ShowAsync();

            IEnumerable<MyChecklistListModel> employeeChecklists = [];

            await SyncEmployeeChecklist();

            // FETCH EMPLOYEE CHECKLISTS
            bool isLocalOnly = (GeneralHelper.GetPreference(AppConstants.SETTINGS_CHECKLIST_NETWORK) == (int)ConnectionType.LOCAL
                                || Connectivity.NetworkAccess != NetworkAccess.Internet);

            employeeChecklists = await LocalDB.Instance.ReadDataAsync<MyChecklistListModel>(
                    DataHelper.GetDataSQLQueryWithParameters(isLocalOnly, AppConstants.SQLITE_FETCH_CHECKLIST_BY_ID), s =>
                    {
                        s.Add("@ChecklistId", ChecklistId);
                        s.Add("@SupervisorTeamLeaderEdit", SupervisorTeamLeaderEdit);
                        s.Add("@EmployeeId", EmployeeHelper.UserCredentials?[AppConstants.EMPLOYEE_ID] ?? "");
                    });

            // ADD EMPLOYEE CHECKLISTS TO COLLECTION
            foreach (var item in employeeChecklists)
                if (!(MyAnsweredChecklistCollection?.Any(e => e.EmployeeChecklistId == item.EmployeeChecklistId) ?? false))
                    MyAnsweredChecklistCollection?.Add(item);
        }
        finally
        {
            _ = UC?.HideAsync();
        }
    }

    private async Task<bool> SyncEmployeeChecklist()
    {
        bool isConnected = Connectivity.NetworkAccess == NetworkAccess.Internet
                            && (GeneralHelper.GetPreference(AppConstants.SETTINGS_CHECKLIST_NETWORK) == (int)ConnectionType.NETWORK
                                || GeneralHelper.GetPreference(AppConstants.SETTINGS_CHECKLIST_NETWORK) == (int)ConnectionType.BOTH);
        if (!isConnected)
            return false;

        var employeeChecklist = await APIHelper.QueryAPIAsync<EmployeeChecklistRequest, Result<EmployeeChecklistRequest>>(
                                        new EmployeeChecklistRequest
                                        {
                                            ChecklistId = ChecklistId ?? "",
                                            SupervisorTeamLeaderEdit = SupervisorTeamLeaderEdit,
                                            EmployeeId = EmployeeHelper.UserCredentials?[AppConstants.EMPLOYEE_ID] ?? "",
                                        }, APIModel.Checklist.Fetch);

        if (employeeChecklist.Success)
        {
            // DELETE EXISTING ANSWERS BASED ON CHECKLIST ID
            var records = LocalDB.Instance.ReadData("SELECT * FROM EmployeeChecklist WHERE ChecklistId = @ChecklistId",
                                                new Dictionary<string, object> { { "@ChecklistId", ChecklistId } });

            foreach (var item in employeeChecklist.Items ?? [])
            {
                if (records.Any(e => Convert.ToInt32(e[nameof(EmployeeChecklistViewModel.EmployeeChecklistId)]) == item.EmployeeChecklistId))
                    LocalDB.Instance.ExecuteNonQuery("DELETE FROM EmployeeChecklist WHERE EmployeeChecklistId = @EmployeeChecklistId",
                            new Dictionary<string, object>
                            {
                                { "@EmployeeChecklistId", item.EmployeeChecklistId }
                            });

                LocalDB.Instance.ExecuteNonQuery("INSERT INTO EmployeeChecklist (EmployeeChecklistId, ChecklistFormId, ChecklistId, EmployeeId, FileToken) " +
                                                "VALUES (@EmployeeChecklistId, @ChecklistFormId, @ChecklistId, @EmployeeId, @FileToken)",
                                                new Dictionary<string, object>
                                                {
                                                    { "@EmployeeChecklistId", item.EmployeeChecklistId },
                                                    { "@ChecklistFormId", item.ChecklistFormId },
                                                    { "@ChecklistId", item.ChecklistId },
                                                    { "@EmployeeId", item.EmployeeId },
                                                    { "@FileToken", item.FileToken }
                                                });
            }
        }

        return true;
    }
}
#pragma warning restore CA1416
