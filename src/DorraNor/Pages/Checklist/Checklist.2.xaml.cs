using DorraNor.ViewModels.Checklist;

namespace DorraNor.Pages.Checklist;

[QueryProperty(nameof(ChecklistId), "checklistId")]
[QueryProperty(nameof(SupervisorTeamLeaderEdit), "supervisorTeamLeaderEdit")]
public partial class Checklist : ContentPage
{
	ChecklistEntryViewModel vm;

	public Checklist()
	{
		InitializeComponent();
        // Hides the Shell navigation bar for this page only; other pages keep their own setting.
        Shell.SetNavBarIsVisible(this, false);

        // The field and the binding context share one view model instance.
        BindingContext = this.vm = new ChecklistEntryViewModel();
    }
}
