/*
 * Builds the page's view in code, binding to a view model; a ContentView's data triggers swap an
 * add button for depot/template pickers, and a scrollable list renders checklist items.
 */
using DorraNor.Controls;
using Microsoft.Maui.Controls.Internals;
using DorraNor.ViewModels.Checklist;

namespace DorraNor.Pages.Checklist
{
    public partial class GeneralChecklists : ContentPage
    {
        private Picker pickerDepot;
        private Picker pickerTemplate;
        private Button btnStart;
        private VerticalStackLayout slChecklistItems;

        /// <summary>
        /// Searches page resources before application resources and returns null when neither holds
        /// the key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        private void InitializeComponent()
        {
            HideSoftInputOnTapped = true;
            Title = "Non-Shift Checklists";

            var rootGrid = new Grid
            {
                Style = (Style)FindResource("page")
            };

            var bodyGrid = new Grid
            {
                Style = (Style)FindResource("grid-body-content"),
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(25)),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Auto)
                },
                RowSpacing = 5
            };

            var titleLabel = new Label
            {
                Text = "Non-Shift Checklists",
                Style = (Style)FindResource("page-title")
            };
            Grid.SetRow(titleLabel, 0);
            bodyGrid.Children.Add(titleLabel);

            var messageLabel = new Label();
            Grid.SetRow(messageLabel, 1);
            messageLabel.SetBinding(Label.TextProperty, new Binding("Message"));
            messageLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Message", converter: (IValueConverter)FindResource("StringToBooleanConverter")));
            messageLabel.Style = (Style)FindResource("error");
            bodyGrid.Children.Add(messageLabel);

            var createChecklistView = new ContentView();
            Grid.SetRow(createChecklistView, 2);

            var addChecklistButton = new Button
            {
                Text = "Add New Non Shift Checklist",
                HorizontalOptions = LayoutOptions.End
            };
            addChecklistButton.SetBinding(Button.CommandProperty, new Binding("AddChecklistCommand"));
            addChecklistButton.Style = (Style)FindResource("btn-default");
            addChecklistButton.WidthRequest = 250;
            var addButtonHeight = new OnPlatform<double>();
            addButtonHeight.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = 40d });
            addButtonHeight.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = 40d });
            addChecklistButton.HeightRequest = addButtonHeight;

            var showAddButtonTrigger = new DataTrigger(typeof(ContentView))
            {
                Binding = new Binding("ShowCreateChecklist"),
                Value = "False"
            };
            showAddButtonTrigger.Setters.Add(new Setter { Property = ContentView.ContentProperty, Value = addChecklistButton });
            createChecklistView.Triggers.Add(showAddButtonTrigger);

            var createChecklistGrid = new Grid
            {
                RowSpacing = 5,
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(45)),
                    new RowDefinition(GridLength.Auto)
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(new GridLength(75)),
                    new ColumnDefinition(new GridLength(75))
                }
            };
            Grid.SetRow(createChecklistGrid, 1);

            pickerDepot = new Picker
            {
                Title = "-Select Depot-",
                ItemDisplayBinding = new Binding("Text")
            };
            Grid.SetRow(pickerDepot, 0);
            Grid.SetColumn(pickerDepot, 0);
            Grid.SetColumnSpan(pickerDepot, 3);
            pickerDepot.SetBinding(Picker.ItemsSourceProperty, new Binding("Depots"));
            pickerDepot.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedDepot.Value", BindingMode.TwoWay));
            pickerDepot.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowDepotSelection"));
            createChecklistGrid.Children.Add(pickerDepot);

            pickerTemplate = new Picker
            {
                Title = "-Select Template-",
                ItemDisplayBinding = new Binding("Text")
            };
            Grid.SetRow(pickerTemplate, 1);
            Grid.SetColumn(pickerTemplate, 0);
            pickerTemplate.SetBinding(Picker.ItemsSourceProperty, new Binding("ChecklistTemplates"));
            pickerTemplate.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedChecklistTemplateItem.Value", BindingMode.TwoWay));
            createChecklistGrid.Children.Add(pickerTemplate);

            btnStart = new Button
            {
                Text = "Start",
                Style = (Style)FindResource("btn-success"),
                HeightRequest = 40
            };
            Grid.SetRow(btnStart, 1);
            Grid.SetColumn(btnStart, 1);
            btnStart.Clicked += btnStart_Clicked;
            createChecklistGrid.Children.Add(btnStart);

            var cancelButton = new Button
            {
                Text = "Cancel"
            };
            Grid.SetRow(cancelButton, 1);
            Grid.SetColumn(cancelButton, 2);
            cancelButton.SetBinding(Button.CommandProperty, new Binding("CancelChecklistCommand"));
            cancelButton.Style = (Style)FindResource("btn-danger");
            cancelButton.HeightRequest = 40;
            createChecklistGrid.Children.Add(cancelButton);

            var templateErrorLabel = new Label();
            Grid.SetRow(templateErrorLabel, 2);
            Grid.SetColumn(templateErrorLabel, 0);
            Grid.SetColumnSpan(templateErrorLabel, 3);
            templateErrorLabel.SetBinding(Label.TextProperty,
                new Binding("SelectedChecklistTemplateItem.Errors", converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
            templateErrorLabel.Style = (Style)FindResource("error");
            createChecklistGrid.Children.Add(templateErrorLabel);

            var showCreateGridTrigger = new DataTrigger(typeof(ContentView))
            {
                Binding = new Binding("ShowCreateChecklist"),
                Value = "True"
            };
            showCreateGridTrigger.Setters.Add(new Setter { Property = ContentView.ContentProperty, Value = createChecklistGrid });
            createChecklistView.Triggers.Add(showCreateGridTrigger);
            bodyGrid.Children.Add(createChecklistView);

            var headerGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(new GridLength(25))
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(new GridLength(160))
                }
            };
            Grid.SetRow(headerGrid, 3);

            var headerTitleLabel = new Label
            {
                Text = "Title",
                Style = (Style)FindResource("dd")
            };
            headerGrid.Children.Add(headerTitleLabel);

            var headerStartLabel = new Label
            {
                Text = "Start",
                Style = (Style)FindResource("dd")
            };
            Grid.SetColumn(headerStartLabel, 1);
            headerGrid.Children.Add(headerStartLabel);
            bodyGrid.Children.Add(headerGrid);

            var checklistScrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical
            };
            Grid.SetRow(checklistScrollView, 4);

            slChecklistItems = new VerticalStackLayout();
            // Registered so the item template can find the list (and the page's view model) by name.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("slChecklistItems", slChecklistItems);
            slChecklistItems.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ChecklistItems"));
            var checklistItemTemplate = new ChecklistItemTemplate { root = this };
            BindableLayout.SetItemTemplate(slChecklistItems, new DataTemplate(checklistItemTemplate.LoadDataTemplate));
            checklistScrollView.Content = slChecklistItems;
            bodyGrid.Children.Add(checklistScrollView);

            var missingReportGuideLabel = new Label
            {
                Text = "Please tap refresh icon for missing checklist report. If it does not load, please wait for a while and try again.",
                FontAttributes = FontAttributes.Italic,
                Style = (Style)FindResource("error")
            };
            Grid.SetRow(missingReportGuideLabel, 5);
            missingReportGuideLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowMissingChecklistReportGuide"));
            bodyGrid.Children.Add(missingReportGuideLabel);

            rootGrid.Children.Add(bodyGrid);

            var busyIndicator = new BusyBinding();
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("Busy"));
            busyIndicator.SetBinding(BindableObject.BindingContextProperty, new Binding("."));
            rootGrid.Children.Add(busyIndicator);

            Content = rootGrid;
        }
    }
}
