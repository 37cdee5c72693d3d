/*
 * Builds in code the visual tree for one checklist item row: a grid whose first row holds the
 * title and the formatted start time, whose second row holds a submitted marker and a set of icon
 * buttons, and whose third row holds a separator. Text and visibility come from bindings on the
 * row's binding context. The buttons route clicks to handlers on the owning page, which is reached
 * through root. root must be set before LoadDataTemplate runs, because both resource lookup and
 * handler wiring depend on it.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;

namespace DorraNor.Pages.Checklist;

public partial class GeneralChecklists : ContentPage
{
    private sealed partial class ChecklistItemTemplate
    {
        /// <summary>
        /// Owning page; it supplies resources, the event handlers and the slChecklistItems lookup,
        /// so it must be assigned before LoadDataTemplate is called.
        /// </summary>
        internal GeneralChecklists root;

        /// <summary>
        /// Each call builds and returns a brand-new tree, so rows never share control instances.
        /// </summary>
        internal object LoadDataTemplate()
        {
            var grid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(2))),
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(new GridLength(160))),
                RowSpacing = 5
            };

            // A name scope on the row grid keeps the name registered for
            // btnChecklistDocumentAction local to this row, so many rows can each register it
            // without colliding.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(grid, nameScope);

            var titleLabel = new Label
            {
                Style = (Style)FindResource("dt")
            };
            // Bindings without an explicit source resolve against whatever BindingContext the row
            // grid receives.
            titleLabel.SetBinding(Label.TextProperty, new Binding("ChecklistTemplateTitle"));
            grid.Children.Add(titleLabel);

            var startDateLabel = new Label
            {
                Style = (Style)FindResource("dt")
            };
            Grid.SetColumn(startDateLabel, 1);
            // If the converter key is found in neither dictionary, FindResource returns null and
            // the cast yields a null converter instead of throwing.
            startDateLabel.SetBinding(Label.TextProperty, new Binding("StartDateTime",
                converter: (IValueConverter)FindResource("DisplayDateTimeTextConverter")));
            grid.Children.Add(startDateLabel);

            var detailGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(new GridLength(120)),
                    new ColumnDefinition(GridLength.Star))
            };
            Grid.SetRow(detailGrid, 1);
            Grid.SetColumnSpan(detailGrid, 2);

            var submittedLabel = new Label
            {
                Text = "Submitted",
                Style = (Style)FindResource("dt"),
                FontAttributes = FontAttributes.Bold,
                TextColor = Colors.Green,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(submittedLabel, 0);
            // The Submitted value drives IsVisible, so the label shows only for items where it is
            // true.
            submittedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Submitted"));
            detailGrid.Children.Add(submittedLabel);

            var buttonsLayout = new HorizontalStackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Spacing = 5
            };
            Grid.SetColumn(buttonsLayout, 1);

            var editButton = new Button
            {
                Style = (Style)FindResource("btn-icon-default"),
                FontFamily = "MIF",
                Text = "\udb80\udfeb"
            };
            editButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanEdit"));
            editButton.SetBinding(Button.CommandParameterProperty, new Binding("ChecklistId"));
            // Edit, delete and document buttons all bind ChecklistId to CommandParameter, which is
            // the only per-row value the shared page handlers receive.
            editButton.Clicked += root.EditChecklistItem_Clicked;
            buttonsLayout.Children.Add(editButton);

            var deleteButton = new Button
            {
                Style = (Style)FindResource("btn-icon-default"),
                FontFamily = "MIF",
                Text = "\udb80\uddb4"
            };
            deleteButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanDelete"));
            deleteButton.SetBinding(Button.CommandParameterProperty, new Binding("ChecklistId"));
            deleteButton.Clicked += root.DeleteChecklistItem_Clicked;
            buttonsLayout.Children.Add(deleteButton);

            // Unlike the other buttons, this one uses a command instead of a Clicked handler, and
            // its CommandParameter is the fixed string "Checklists" rather than the item id.
            var reloadReportButton = new Button
            {
                CommandParameter = "Checklists",
                Style = (Style)FindResource("btn-icon-default"),
                FontFamily = "MIF",
                Text = "\udb84\udf77",
                TextColor = Colors.Red
            };
            reloadReportButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanLoadMissingChecklistReport"));
            // The source is the page element named slChecklistItems, so the command is read from
            // that element's BindingContext and not from the item's.
            reloadReportButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ReloadChecklistItemsCommand",
                source: root.FindByName("slChecklistItems")));
            buttonsLayout.Children.Add(reloadReportButton);

            var btnChecklistDocumentAction = new Button
            {
                StyleId = "btnChecklistDocumentAction",
                FontFamily = "MIF",
                Text = "\udb80\uddd9",
                Style = (Style)FindResource("btn-icon-default")
            };
            // Registered in the row's own scope so this button can be looked up by name within the
            // row.
            nameScope.RegisterName("btnChecklistDocumentAction", btnChecklistDocumentAction);
            btnChecklistDocumentAction.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanDownloadChecklistReport"));
            btnChecklistDocumentAction.SetBinding(Button.CommandParameterProperty, new Binding("ChecklistId"));
            btnChecklistDocumentAction.Clicked += root.btnChecklistDocumentAction_Clicked;
            buttonsLayout.Children.Add(btnChecklistDocumentAction);

            detailGrid.Children.Add(buttonsLayout);
            grid.Children.Add(detailGrid);

            var separator = new BoxView
            {
                Style = (Style)FindResource("separator")
            };
            Grid.SetRow(separator, 2);
            Grid.SetColumn(separator, 0);
            Grid.SetColumnSpan(separator, 2);
            grid.Children.Add(separator);

            return grid;
        }

        /// <summary>
        /// Checks the page's resources first, then the application's, so a page-level key overrides
        /// an application-level key with the same name; returns null when neither has it.
        /// </summary>
        private object FindResource(string key)
        {
            if (root.Resources.TryGetValue(key, out var value))
                return value;
            // Application.Current is checked for null so a lookup with no running application
            // falls through to null instead of throwing.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
