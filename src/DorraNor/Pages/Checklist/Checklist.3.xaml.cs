using System.Net.Http.Headers;
using DorraNor.Models;
using DorraNor.Models.Checklist;
using DorraNor.Pages.CustomMenu;
using DorraNor.ViewModels.Checklist;
using DorraNor.Views;

namespace DorraNor.Pages.Checklist;

[QueryProperty("ChecklistId", "checklistId")]
[QueryProperty("SupervisorTeamLeaderEdit", "supervisorTeamLeaderEdit")]
public partial class Checklist : ContentPage
{
}
