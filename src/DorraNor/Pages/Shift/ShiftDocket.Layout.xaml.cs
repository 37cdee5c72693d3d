/*
 * Builds the shift docket page's whole visual tree in code: a grid with a title, a bound error
 * message, a scrolling docket body, Save and Back buttons, and a busy overlay bound to the page's
 * view model. InitializeComponent calls BuildDocketLayout, which stacks a row of tab buttons over
 * six sections. Each section's visibility is bound to its own Show flag, and every tab button
 * sends its tab name to ShowTabCommand. Employee rows come from an item template whose context is
 * one employee, so page-level values such as work types and the minute step are reached through
 * bindings whose source is the page. BuildDocketLayout also puts a new name scope on the page and
 * registers the after-care list in it.
 */
using DorraNor.ViewModels.Shift;

using DorraNor.ViewModels.Shift.Docket;

using Syncfusion.Maui.PdfViewer;

using DorraNor.Bindings;
using Microsoft.Maui.Controls.Internals;

namespace DorraNor.Pages.Shift;

[QueryProperty(nameof(ShiftDocketId), "shiftDocketId")]
[QueryProperty(nameof(IgnoreIncompleteChecklists), "iic")]
public partial class ShiftDocket : ContentPage
{
    /// <summary>
    /// Kept as a field, unlike the other controls, which stay local to InitializeComponent;
    /// InitializeComponent assigns it and attaches its Clicked handler.
    /// </summary>
    private Button btnShiftList;

    /// <summary>
    /// The page has no markup: the tree is built here in code, with the docket layout below.
    /// </summary>
    private void InitializeComponent()
    {
        HideSoftInputOnTapped = true;
        Title = "Shift Docket";

        var rootGrid = new Grid { Style = (Style)FindResource("page") };

        var bodyGrid = new Grid
        {
            Style = (Style)FindResource("grid-body-content"),
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            }
        };

        var titleLabel = new Label { Text = "Shift Docket", Style = (Style)FindResource("page-title") };
        bodyGrid.Add(titleLabel, 0, 0);

        var messageLabel = new Label { Style = (Style)FindResource("error") };
        messageLabel.SetBinding(Label.TextProperty, nameof(ShiftDocketViewModel.Message));
        messageLabel.SetBinding(IsVisibleProperty, new Binding(nameof(ShiftDocketViewModel.Message), converter: (IValueConverter)FindResource("StringToBooleanConverter")));
        bodyGrid.Add(messageLabel, 0, 1);

        bodyGrid.Add(new ScrollView { Content = BuildDocketLayout() }, 0, 2);

        var saveButton = new Button { Text = "Save", Style = (Style)FindResource("btn-success") };
        saveButton.SetBinding(Button.CommandProperty, nameof(ShiftDocketViewModel.SaveShiftDocketCommand));

        btnShiftList = new Button { Text = "Back to Shift List", Style = (Style)FindResource("btn-secondary") };
        btnShiftList.Clicked += btnShiftList_Clicked;

        bodyGrid.Add(new VerticalStackLayout { Spacing = 5, Children = { saveButton, btnShiftList } }, 0, 3);
        rootGrid.Children.Add(bodyGrid);

        var busy = new global::DorraNor.Controls.BusyBinding();
        busy.SetBinding(IsVisibleProperty, new Binding(nameof(ShiftDocketViewModel.Busy)));
        busy.SetBinding(BindingContextProperty, new Binding("."));
        rootGrid.Children.Add(busy);

        Content = rootGrid;
    }

    /// <summary>
    /// Builds the docket body that InitializeComponent places in the scrolling row. Sections are
    /// stacked, not swapped, so which one shows depends only on the view model's Show flags; if
    /// several flags are true, several sections appear. As a side effect it sets a new name scope
    /// on the page, replacing any scope set before.
    /// </summary>
    private View BuildDocketLayout()
    {
        var tabs = new HorizontalStackLayout
        {
            Children =
            {
                CreateTabButton("Details", nameof(ShiftDocketViewModel.ShowShiftDocketDetails)),
                CreateTabButton("Employees", nameof(ShiftDocketViewModel.ShowEmployees)),
                CreateTabButton("Vehicles", nameof(ShiftDocketViewModel.ShowVehicles)),
                CreateTabButton("ArrowBoards", nameof(ShiftDocketViewModel.ShowArrowBoards)),
                CreateTabButton("AfterCares", nameof(ShiftDocketViewModel.ShowAfterCares)),
                CreateTabButton("SignOff", nameof(ShiftDocketViewModel.ShowSignOff)),
            }
        };

        var details = new VerticalStackLayout();
        // Every field below sits in this container, so all of them hide together when
        // ShowShiftDocketDetails is false.
        details.SetBinding(IsVisibleProperty, nameof(ShiftDocketViewModel.ShowShiftDocketDetails));

        var shiftDateType = new Label();
        // One-way because the date type is only displayed here, never edited.
        shiftDateType.SetBinding(Label.TextProperty, nameof(ShiftDocketViewModel.ShiftDateType), BindingMode.OneWay);
        details.Children.Add(shiftDateType);

        // Each call adds a label and an entry bound to the same property, so the label shows the
        // value rather than a caption.
        AddLabelAndEntry(details, nameof(ShiftDocketViewModel.ClosureStartDateTime));
        AddLabelAndEntry(details, nameof(ShiftDocketViewModel.ClosureFinishDateTime));
        AddLabelAndEntry(details, nameof(ShiftDocketViewModel.MOANumber));

        var clientLocation = new Label();
        clientLocation.SetBinding(Label.TextProperty, nameof(ShiftDocketViewModel.ClientLocation), BindingMode.OneWay);
        details.Children.Add(clientLocation);

        AddLabelAndEntry(details, nameof(ShiftDocketViewModel.JobTitle));

        // The site foreman has an entry but no label before it.
        var siteForeman = new Entry();
        siteForeman.SetBinding(Entry.TextProperty, nameof(ShiftDocketViewModel.SiteForeman));
        details.Children.Add(siteForeman);

        var docketNumber = new Entry();
        // The docket number and purchase order entries below share this one flag, so they always
        // show or hide together.
        docketNumber.SetBinding(IsVisibleProperty, nameof(ShiftDocketViewModel.ShowAppDocketNumberEntry));
        docketNumber.SetBinding(Entry.TextProperty, nameof(ShiftDocketViewModel.DocketNumber));
        details.Children.Add(docketNumber);

        var purchaseOrderNumber = new Entry();
        purchaseOrderNumber.SetBinding(IsVisibleProperty, nameof(ShiftDocketViewModel.ShowAppDocketNumberEntry));
        purchaseOrderNumber.SetBinding(Entry.TextProperty, nameof(ShiftDocketViewModel.PurchaseOrderNumber));
        details.Children.Add(purchaseOrderNumber);

        var comment = new Editor();
        comment.SetBinding(Editor.TextProperty, nameof(ShiftDocketViewModel.Comment));
        details.Children.Add(comment);

        var employees = new CollectionView();
        employees.SetBinding(IsVisibleProperty, nameof(ShiftDocketViewModel.ShowEmployees));
        employees.SetBinding(ItemsView.ItemsSourceProperty, nameof(ShiftDocketViewModel.Employees));
        employees.ItemTemplate = CreateEmployeeTemplate();

        // Vehicles and arrow boards follow the same pattern as employees: a template plus a
        // visibility flag and an items source.
        var vehicles = new CollectionView { ItemTemplate = CreateVehicleTemplate() };
        vehicles.SetBinding(IsVisibleProperty, nameof(ShiftDocketViewModel.ShowVehicles));
        vehicles.SetBinding(ItemsView.ItemsSourceProperty, nameof(ShiftDocketViewModel.Vehicles));

        var arrowBoards = new CollectionView { ItemTemplate = CreateArrowBoardItemTemplate() };
        arrowBoards.SetBinding(IsVisibleProperty, nameof(ShiftDocketViewModel.ShowArrowBoards));
        arrowBoards.SetBinding(ItemsView.ItemsSourceProperty, nameof(ShiftDocketViewModel.ArrowBoards));

        var afterCares = new VerticalStackLayout();
        afterCares.SetBinding(IsVisibleProperty, nameof(ShiftDocketViewModel.ShowAfterCares));
        var addAfterCare = new Button { Text = "Add After Care", Style = (Style)FindResource("btn-default") };
        addAfterCare.SetBinding(Button.CommandProperty, nameof(ShiftDocketViewModel.AddAfterCareCommand));
        afterCares.Children.Add(addAfterCare);
        // The after-care rows find the equipment and vehicle lists through this list's name.
        var afterCaresList = new CollectionView { ItemTemplate = new DataTemplate(() => new AfterCareItemTemplate(this).LoadDataTemplate()) };
        // The list is fed VisibleAfterCares, not a full collection, so the view model decides
        // which after-care rows appear.
        afterCaresList.SetBinding(ItemsView.ItemsSourceProperty, nameof(ShiftDocketViewModel.VisibleAfterCares));
        INameScope nameScope = new NameScope();
        NameScope.SetNameScope(this, nameScope);
        nameScope.RegisterName("AfterCaresList", afterCaresList);
        afterCares.Children.Add(afterCaresList);

        var signOff = new VerticalStackLayout();
        signOff.SetBinding(IsVisibleProperty, nameof(ShiftDocketViewModel.ShowSignOff));
        var approveDocket = new Button { Text = "Send for Approval", Style = (Style)FindResource("btn-success") };
        approveDocket.SetBinding(Button.CommandProperty, nameof(ShiftDocketViewModel.ApproveDocketCommand));
        signOff.Children.Add(approveDocket);

        // Child order here is the on-screen order: tabs first, then the six sections.
        return new VerticalStackLayout
        {
            Children = { tabs, details, employees, vehicles, arrowBoards, afterCares, signOff }
        };
    }

    /// <summary>
    /// One employee's times on the docket; the work types and the minute step come from the
    /// page's ShiftDocketViewModel.
    /// </summary>
    private DataTemplate CreateEmployeeTemplate()
    {
        // The factory runs once for each row the CollectionView creates. Inside it, bindings
        // without a source resolve against that row's ShiftDocketEmployeeViewModel.
        return new DataTemplate(() =>
        {
            var layout = new VerticalStackLayout { Style = (Style)FindResource("sl-listitem") };

            var employeeName = new Label { Style = (Style)FindResource("dt") };
            employeeName.SetBinding(Label.TextProperty, nameof(ShiftDocketEmployeeViewModel.EmployeeName));
            layout.Children.Add(employeeName);

            var noShow = new CheckBox();
            noShow.SetBinding(CheckBox.IsCheckedProperty, nameof(ShiftDocketEmployeeViewModel.NoShow));
            layout.Children.Add(new HorizontalStackLayout { Children = { noShow, new Label { Text = "No Show", VerticalOptions = LayoutOptions.Center } } });

            var times = new VerticalStackLayout();
            // The converter inverts NoShow, so all time fields vanish while the employee is marked
            // as a no-show.
            times.SetBinding(IsVisibleProperty, new Binding(nameof(ShiftDocketEmployeeViewModel.NoShow), converter: (IValueConverter)FindResource("NegateBooleanConverter")));

            times.Children.Add(new Label { Text = "Work Type", Style = (Style)FindResource("dt") });
            var workType = new Picker { Title = "---Select---", ItemDisplayBinding = new Binding("Text") };
            // The row's own context is the employee, so the path starts at the page's
            // BindingContext to reach the list held by ShiftDocketViewModel. The binding also
            // follows the page if its context is replaced.
            workType.SetBinding(Picker.ItemsSourceProperty, new Binding("BindingContext." + nameof(ShiftDocketViewModel.WorkTypes), source: this));
            workType.SetBinding(IsEnabledProperty, new Binding("BindingContext." + nameof(ShiftDocketViewModel.AppAllowWorkTypeEdit), source: this));
            // The choices come from the page, but the chosen item is stored on the employee. Each
            // item is shown through its Text property.
            workType.SetBinding(Picker.SelectedItemProperty, nameof(ShiftDocketEmployeeViewModel.SelectedWorkType));
            times.Children.Add(workType);
            times.Children.Add(CreateInvalidLabel("Work Type is required.", nameof(ShiftDocketEmployeeViewModel.ValidWorkType)));

            AddWorkTime(times, "Start", nameof(ShiftDocketEmployeeViewModel.StartDate), nameof(ShiftDocketEmployeeViewModel.StartTime));
            AddWorkTime(times, "Finish", nameof(ShiftDocketEmployeeViewModel.FinishDate), nameof(ShiftDocketEmployeeViewModel.FinishTime));

            times.Children.Add(new Label { Text = "Break Minutes", Style = (Style)FindResource("dt") });
            var breakMinutes = new Entry { Keyboard = Keyboard.Numeric };
            breakMinutes.SetBinding(Entry.TextProperty, nameof(ShiftDocketEmployeeViewModel.BreakMinutes));
            times.Children.Add(breakMinutes);
            times.Children.Add(CreateInvalidLabel("Break Minutes are required.", nameof(ShiftDocketEmployeeViewModel.ValidBreakMinutes)));

            // A null date path makes AddWorkTime add only a time picker for the break start.
            AddWorkTime(times, "Break Start", null, nameof(ShiftDocketEmployeeViewModel.BreakStartTime));
            times.Children.Add(CreateInvalidLabel("Break Start is required.", nameof(ShiftDocketEmployeeViewModel.ValidBreakStartTime)));

            var duration = new Label { Style = (Style)FindResource("dd") };
            duration.SetBinding(Label.TextProperty, nameof(ShiftDocketEmployeeViewModel.Duration));
            // Duration is shown when ValidWorkTimes is true and the message when it is false, so
            // exactly one of the two is visible.
            duration.SetBinding(IsVisibleProperty, nameof(ShiftDocketEmployeeViewModel.ValidWorkTimes));
            times.Children.Add(duration);

            var message = new Label { Style = (Style)FindResource("error") };
            message.SetBinding(Label.TextProperty, nameof(ShiftDocketEmployeeViewModel.Message));
            message.SetBinding(IsVisibleProperty, new Binding(nameof(ShiftDocketEmployeeViewModel.ValidWorkTimes), converter: (IValueConverter)FindResource("NegateBooleanConverter")));
            times.Children.Add(message);

            var copyTimes = new Button { Text = "Copy Times", Style = (Style)FindResource("btn-default") };
            copyTimes.SetBinding(Button.CommandProperty, nameof(ShiftDocketEmployeeViewModel.CopyTimesCommand));
            copyTimes.SetBinding(IsVisibleProperty, nameof(ShiftDocketEmployeeViewModel.CanCopyTimes));
            times.Children.Add(copyTimes);

            layout.Children.Add(times);
            layout.Children.Add(new BoxView { Style = (Style)FindResource("separator") });
            return layout;
        });
    }

    /// <summary>
    /// A caption, an optional date picker and a time picker, and a Clear button that sends the time
    /// field's name to ClearWorkTimeCommand.
    /// </summary>
    private void AddWorkTime(Layout container, string caption, string datePath, string timePath)
    {
        container.Children.Add(new Label { Text = caption, Style = (Style)FindResource("dt") });
        var row = new HorizontalStackLayout { Spacing = 5 };

        if (datePath != null)
        {
            var date = new ExtendedDatePicker();
            date.SetBinding(ExtendedDatePicker.NullableDateProperty, datePath);
            // Called from inside the employee template, so both display formats are read from the
            // employee row's view model.
            date.SetBinding(DatePicker.FormatProperty, nameof(ShiftDocketEmployeeViewModel.DisplayDateFormat));
            row.Children.Add(date);
        }

        var time = new ExtendedTimePicker();
        time.SetBinding(ExtendedTimePicker.NullableTimeProperty, timePath);
        time.SetBinding(TimePicker.FormatProperty, nameof(ShiftDocketEmployeeViewModel.DisplayTimeFormat));
        // The minute step, unlike the formats, comes from the page view model through the page
        // itself as the source.
        time.SetBinding(ExtendedTimePicker.MinuteStepProperty, new Binding("BindingContext." + nameof(ShiftDocketViewModel.AppDocketMinuteStep), source: this));
        row.Children.Add(time);

        // Only the time field's name is sent. For example, the Start row sends "StartTime" and
        // never "StartDate", so ClearWorkTimeCommand must work out from that name what to clear.
        var clear = new Button { Text = "Clear", CommandParameter = timePath, Style = (Style)FindResource("btn-default") };
        clear.SetBinding(Button.CommandProperty, nameof(ShiftDocketEmployeeViewModel.ClearWorkTimeCommand));
        row.Children.Add(clear);

        container.Children.Add(row);
    }

    /// <summary>
    /// Returns a label that is visible only while the property at validPath is false. For example,
    /// if ValidWorkType is false, "Work Type is required." appears.
    /// </summary>
    private Label CreateInvalidLabel(string text, string validPath)
    {
        var label = new Label { Text = text, Style = (Style)FindResource("error") };
        label.SetBinding(IsVisibleProperty, new Binding(validPath, converter: (IValueConverter)FindResource("NegateBooleanConverter")));
        return label;
    }

    /// <summary>
    /// Static because it uses no page resources. Its bindings resolve against the context the
    /// button inherits, which is the page's ShiftDocketViewModel.
    /// </summary>
    private static Button CreateTabButton(string tab, string selectedPropertyName)
    {
        // The tab text doubles as the parameter, so a caption and the name ShowTabCommand receives
        // cannot differ. For example, "ArrowBoards" is both.
        var button = new Button { Text = tab, CommandParameter = tab };
        // Every tab button binds the same ShowTabCommand; the parameter names the tab it shows.
        button.SetBinding(Button.CommandProperty, nameof(ShiftDocketViewModel.ShowTabCommand));
        // The button is bold while its section flag is true. For example, "Employees" is bold
        // while ShowEmployees is true, and the trigger reverts to the default weight when the flag
        // turns false.
        button.Triggers.Add(new DataTrigger(typeof(Button))
        {
            Binding = new Binding(selectedPropertyName),
            Value = true,
            Setters = { new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold } }
        });
        return button;
    }

    /// <summary>
    /// The label has no fixed text: both controls bind to propertyName, so the label displays the
    /// same value the entry edits.
    /// </summary>
    private static void AddLabelAndEntry(Layout container, string propertyName)
    {
        var label = new Label();
        label.SetBinding(Label.TextProperty, propertyName);
        container.Children.Add(label);

        var entry = new Entry();
        entry.SetBinding(Entry.TextProperty, propertyName);
        container.Children.Add(entry);
    }
}
