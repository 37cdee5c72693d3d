using System.Text.Json;
using System.Timers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Extensions.Logging;
using NodaTime;
using CommunityToolkit.Maui.Converters;
using DorraNor.Services;
using DorraNor.Models;
using DorraNor.Extensions;
using Syncfusion.Maui.PdfViewer;
using DorraNor.ViewModels.Checklist;

#if DEBUG
using Sentry;
#endif

namespace DorraNor.Pages.Checklist
{
    [QueryProperty(nameof(ChecklistId), "checklistId")]
    [QueryProperty(nameof(SupervisorTeamLeaderEdit), "supervisorTeamLeaderEdit")]
    public partial class Checklist : ContentPage
    {
        // Item layout for a time answer; the binding context is a ChecklistAnswerViewModel.
        private static DataTemplate CreateTimeAnswerTemplate()
        {
            return new DataTemplate(() =>
            {
                var container = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(GridLength.Auto)
                    },
                    RowDefinitions =
                    {
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto)
                    }
                };
                container.SetBinding(VisualElement.IsVisibleProperty, nameof(ChecklistAnswerViewModel.IsVisible));

                var timePicker = new TimePicker();
                timePicker.SetBinding(TimePicker.TimeProperty, "TimeValue.Value", BindingMode.TwoWay);
                timePicker.SetBinding(TimePicker.FormatProperty, nameof(ChecklistAnswerViewModel.DisplayTimeFormat));
                timePicker.SetBinding(VisualElement.IsEnabledProperty, nameof(ChecklistAnswerViewModel.CanEdit));

                var clearButton = new Button { Text = "Clear" };
                clearButton.SetBinding(VisualElement.IsEnabledProperty, nameof(ChecklistAnswerViewModel.CanEdit));
                clearButton.SetBinding(Button.CommandProperty, nameof(ChecklistAnswerViewModel.ClearAnswerValueCommand));
                clearButton.SetBinding(Button.CommandParameterProperty, ".");

                var errorsLayout = new VerticalStackLayout();
                errorsLayout.SetBinding(BindableObject.BindingContextProperty, ".");
                errorsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "TimeValue.Errors");
                errorsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("TimeValue.Errors", converter: new IsListNotNullOrEmptyConverter()));
                BindableLayout.SetItemTemplate(errorsLayout, new DataTemplate(() =>
                {
                    var errorLabel = new Label { TextColor = Colors.Red };
                    errorLabel.SetBinding(Label.TextProperty, ".");
                    return errorLabel;
                }));

                container.Add(timePicker, 0, 0);
                container.Add(clearButton, 1, 0);
                container.Add(errorsLayout, 0, 1);
                Grid.SetColumnSpan(errorsLayout, 2);

                return container;
            });
        }
    }
}
