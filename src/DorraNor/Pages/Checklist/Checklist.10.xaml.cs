using Newtonsoft.Json;
using System.Net.Http.Json;
using DorraNor.Utilities;
using DorraNor.ViewModels.Checklist;
using Application = Microsoft.Maui.Controls.Application;
using Button = Microsoft.Maui.Controls.Button;
using Color = Microsoft.Maui.Graphics.Color;
using Entry = Microsoft.Maui.Controls.Entry;

namespace DorraNor.Pages.Checklist;

[QueryProperty("ChecklistId", "checklistId")]
[QueryProperty("SupervisorTeamLeaderEdit", "supervisorTeamLeaderEdit")]
public partial class Checklist : ContentPage
{
}
