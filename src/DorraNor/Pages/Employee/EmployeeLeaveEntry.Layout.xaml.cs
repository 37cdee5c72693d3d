/*
 * Builds a leave-request page in code: a title, a bound message line, a scrolling form, a
 * Save/Cancel row and a busy overlay. InitializeComponent assembles the tree and uses the Add
 * helpers to put each field's required label and input in a 45-unit row, with its error line in
 * the auto row below. All bindings are relative to the page's binding context. Styles and
 * converters come from LookupStaticResource, which checks page resources before application
 * resources.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;

namespace DorraNor.Pages.Employee {
    public partial class EmployeeLeaveEntry : Microsoft.Maui.Controls.ContentPage {

        private Button btnSave;
        private Button btnCancel;

        /// <summary>
        /// The attributes tell nullable analysis that both button fields are set on return; they
        /// get the same instances registered in the name scope.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.MemberNotNullAttribute(nameof(btnSave))]
        [System.Diagnostics.CodeAnalysis.MemberNotNullAttribute(nameof(btnCancel))]
        private void InitializeComponent() {
            var rootGrid = new Grid();
            var bodyGrid = new Grid();
            var titleLabel = new Label();
            var messageLabel = new Label();
            var scrollView = new ScrollView();
            var formGrid = new Grid();
            var buttonGrid = new Grid();
            var saveButton = new Button();
            var cancelButton = new Button();
            var busy = new global::DorraNor.Controls.BusyBinding();

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("btnSave", saveButton);
            if (saveButton.StyleId is null) saveButton.StyleId = "btnSave";
            nameScope.RegisterName("btnCancel", cancelButton);
            if (cancelButton.StyleId is null) cancelButton.StyleId = "btnCancel";
            this.btnSave = saveButton;
            this.btnCancel = cancelButton;

            this.SetValue(ContentPage.HideSoftInputOnTappedProperty, true);

            rootGrid.Style = (Style)LookupStaticResource("page");

            bodyGrid.Style = (Style)LookupStaticResource("grid-body-content");
            bodyGrid.RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(new GridLength(30d)),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto));

            Grid.SetRow(titleLabel, 0);
            titleLabel.Text = "Leave Request";
            titleLabel.Style = (Style)LookupStaticResource("page-title");
            bodyGrid.Children.Add(titleLabel);

            Grid.SetRow(messageLabel, 1);
            messageLabel.SetBinding(Label.TextProperty, new Binding("Message"));
            messageLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Message", converter: (IValueConverter)LookupStaticResource("StringToBooleanConverter")));
            messageLabel.Style = (Style)LookupStaticResource("error");
            bodyGrid.Children.Add(messageLabel);

            Grid.SetRow(scrollView, 2);
            scrollView.Orientation = ScrollOrientation.Vertical;

            formGrid.RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(new GridLength(45d)),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(45d)),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(45d)),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(45d)),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(45d)),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(45d)),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(45d)),
                new RowDefinition(new GridLength(100d)),
                new RowDefinition(GridLength.Auto));
            formGrid.ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(new GridLength(150d)),
                new ColumnDefinition(GridLength.Star));

            AddRequiredLabel(formGrid, 0, 0, 1, "Reason");
            AddPicker(formGrid, 0, "UnavailableReasons", "UnavailableReason.Value", false);
            AddErrorLabel(formGrid, 1, "UnavailableReason.Errors");

            AddRequiredLabel(formGrid, 2, 0, 1, "Unavailable for");
            AddPicker(formGrid, 2, "UnavailableShiftTypes", "UnavailableShiftType.Value", false);
            AddErrorLabel(formGrid, 3, "UnavailableShiftType.Errors");

            AddRequiredLabel(formGrid, 4, 0, 1, "Start Date");
            AddDatePicker(formGrid, 4, "StartDate.Value");
            AddErrorLabel(formGrid, 5, "StartDate.Errors");

            AddRequiredLabel(formGrid, 6, 0, 1, "Start Shift");
            AddPicker(formGrid, 6, "ShiftTypes", "StartShiftType.Value", true);
            AddErrorLabel(formGrid, 7, "StartShiftType.Errors");

            AddRequiredLabel(formGrid, 8, 0, 1, "Finish Date");
            AddDatePicker(formGrid, 8, "FinishDate.Value");
            AddErrorLabel(formGrid, 9, "FinishDate.Errors");

            AddRequiredLabel(formGrid, 10, 0, 1, "Finish Shift");
            AddPicker(formGrid, 10, "ShiftTypes", "FinishShiftType.Value", true);
            AddErrorLabel(formGrid, 11, "FinishShiftType.Errors");

            AddRequiredLabel(formGrid, 12, 0, 2, "Comments");
            var commentsEditor = new Editor();
            Grid.SetRow(commentsEditor, 13);
            Grid.SetColumn(commentsEditor, 0);
            Grid.SetColumnSpan(commentsEditor, 2);
            commentsEditor.SetBinding(Editor.TextProperty, new Binding("Comments.Value"));
            commentsEditor.HeightRequest = 100d;
            formGrid.Children.Add(commentsEditor);
            AddErrorLabel(formGrid, 14, "Comments.Errors");

            scrollView.Content = formGrid;
            bodyGrid.Children.Add(scrollView);

            Grid.SetRow(buttonGrid, 3);
            buttonGrid.ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star));

            Grid.SetColumn(saveButton, 0);
            saveButton.Text = "Save";
            saveButton.Style = (Style)LookupStaticResource("btn-default");
            saveButton.Clicked += btnSave_Clicked;
            buttonGrid.Children.Add(saveButton);

            Grid.SetColumn(cancelButton, 1);
            cancelButton.Text = "Cancel";
            cancelButton.Style = (Style)LookupStaticResource("btn-secondary");
            cancelButton.Clicked += btnCancel_Clicked;
            buttonGrid.Children.Add(cancelButton);

            bodyGrid.Children.Add(buttonGrid);
            rootGrid.Children.Add(bodyGrid);

            busy.SetBinding(VisualElement.IsVisibleProperty, new Binding("Busy"));
            busy.SetBinding(BindableObject.BindingContextProperty, new Binding("."));
            rootGrid.Children.Add(busy);

            this.Content = rootGrid;
        }

        private void AddRequiredLabel(Grid grid, int row, int column, int columnSpan, string title) {
            var label = new global::DorraNor.Controls.RequiredLabel();
            Grid.SetRow(label, row);
            Grid.SetColumn(label, column);
            // A span of 1 or less keeps the grid's default span.
            if (columnSpan > 1) Grid.SetColumnSpan(label, columnSpan);
            label.SetValue(global::DorraNor.Controls.RequiredLabel.TitleProperty, title);
            label.SetValue(global::DorraNor.Controls.RequiredLabel.RequiredProperty, true);
            label.Style = (Style)LookupStaticResource("dt");
            grid.Children.Add(label);
        }

        private void AddPicker(Grid grid, int row, string itemsPath, string selectedPath, bool bindEnabled) {
            var picker = new Picker();
            Grid.SetRow(picker, row);
            Grid.SetColumn(picker, 1);
            picker.SetBinding(Picker.ItemsSourceProperty, new Binding(itemsPath));
            // Each item is shown by its Text property.
            picker.ItemDisplayBinding = new Binding("Text");
            picker.SetBinding(Picker.SelectedItemProperty, new Binding(selectedPath));
            // Only the start and finish shift pickers pass true, so only they follow
            // EnableShiftType.
            if (bindEnabled) picker.SetBinding(VisualElement.IsEnabledProperty, new Binding("EnableShiftType"));
            grid.Children.Add(picker);
        }

        private void AddDatePicker(Grid grid, int row, string datePath) {
            var datePicker = new global::DorraNor.Bindings.ExtendedDatePicker();
            Grid.SetRow(datePicker, row);
            Grid.SetColumn(datePicker, 1);
            // The field's Value binds to NullableDateProperty, and the format comes from
            // DisplayDateFormat on the same context.
            datePicker.SetBinding(global::DorraNor.Bindings.ExtendedDatePicker.NullableDateProperty, new Binding(datePath));
            datePicker.SetBinding(DatePicker.FormatProperty, new Binding("DisplayDateFormat"));
            grid.Children.Add(datePicker);
        }

        private void AddErrorLabel(Grid grid, int row, string errorsPath) {
            var label = new Label();
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 0);
            Grid.SetColumnSpan(label, 2);
            // Text and visibility bind the same Errors path through different converters, so the
            // label shows one error and hides itself on its own.
            label.SetBinding(Label.TextProperty,
                new Binding(errorsPath, converter: (IValueConverter)LookupStaticResource("FirstValidationErrorConverter")));
            label.SetBinding(VisualElement.IsVisibleProperty,
                new Binding(errorsPath, converter: (IValueConverter)LookupStaticResource("ValidationErrorVisibilityConverter")));
            label.Style = (Style)LookupStaticResource("error");
            grid.Children.Add(label);
        }

        private object LookupStaticResource(string key) {
            // Page resources win over application resources with the same key; if neither has the
            // key, null is returned.
            if (this.Resources != null && this.Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
