using DorraNor.ViewModels.Checklist;

namespace DorraNor.Pages.Checklist;

[QueryProperty(nameof(ChecklistId), "checklistId")]
[QueryProperty(nameof(SupervisorTeamLeaderEdit), "supervisorTeamLeaderEdit")]
public partial class Checklist : ContentPage
{
    private void ToggleAuditorSignatureAsync()
    {
        // Only ImageButtons directly inside HorizontalStackLayouts that are direct children of the
        // checklist layout are reached; nested rows are skipped.
        foreach (var answer in CheckList_StackLayout.Children.OfType<HorizontalStackLayout>()
                     .SelectMany(stackLayout => stackLayout.Children.OfType<ImageButton>())
                     .Select(answerSignButton => answerSignButton.GetBindingContext<ChecklistAnswerViewModel>()))
        {
            // Flips visibility only for unsaved answers (Id 0); answers with a nonzero Id always
            // end hidden, and a visible one is hidden again on the next toggle.
            answer.IsSignatureVisible = !answer.IsSignatureVisible && answer.Id == 0;
        }
    }
}
