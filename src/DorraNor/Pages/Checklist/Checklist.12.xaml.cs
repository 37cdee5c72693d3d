using CommunityToolkit.Maui.Storage;
using Microsoft.Maui.Controls.Shapes;
using Syncfusion.Drawing;
using DorraNor.DataServices.Checklist;
using DorraNor.Enums;
using DorraNor.ViewModels.Checklist;
using DorraNor.ViewModels.Generic;
using VelreTec.Models.AppModels.Checklist;
using static System.Net.WebRequestMethods;


namespace DorraNor.Pages.Checklist;

[QueryProperty(nameof(ChecklistId), "checklistId")]
[QueryProperty(nameof(SupervisorTeamLeaderEdit), "supervisorTeamLeaderEdit")]
public partial class Checklist : ContentPage
{
}
