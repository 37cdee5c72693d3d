/*
 * Builds part of a shift docket approval page in code: a tab bar, a message label and a details
 * panel go at the top of the existing slShiftDocket layout, and the after-care list gets its item
 * template. Every control binds by property name to ShiftDocketViewModel members, so values come
 * from the page's inherited binding context, which is not set here. All tab buttons share one
 * command and pass their tab name as the parameter, while the view model's Show flags decide which
 * tab is bold and whether the details panel is visible. BuildShiftDocketLayout needs slShiftDocket
 * and cvAfterCares to be non-null before it runs.
 */
using DorraNor.ViewModels.Shift.Docket;

namespace DorraNor.Pages.Shift;

public partial class ShiftDocketApproval : ContentPage
{
    /// <summary>
    /// Puts the tab bar, message and docket details first in the page's docket layout and gives
    /// the after-care list its item layout.
    /// </summary>
    private void BuildShiftDocketLayout()
    {
        // The fixed indexes 0, 1 and 2 put these three views ahead of any children already in the
        // layout, in this order. Each call inserts a new set, so calling the method twice would
        // show two tab bars.
        slShiftDocket.Children.Insert(0, BuildTabBar());
        slShiftDocket.Children.Insert(1, BuildMessage());
        slShiftDocket.Children.Insert(2, BuildShiftDocketDetails());
        // The template is built from a factory method, so LoadAfterCareItemTemplate runs each time
        // the list creates an item view.
        cvAfterCares.ItemTemplate = new DataTemplate(LoadAfterCareItemTemplate);
    }

    private View BuildTabBar()
    {
        return new HorizontalStackLayout
        {
            Children =
            {
                CreateTabButton("Docket", "Details", nameof(ShiftDocketViewModel.ShowShiftDocketDetails)),
                CreateTabButton("Employees", "Employees", nameof(ShiftDocketViewModel.ShowEmployees)),
                CreateTabButton("Vehicles", "Vehicles", nameof(ShiftDocketViewModel.ShowVehicles)),
                CreateTabButton("Safe Work", "ArrowBoards", nameof(ShiftDocketViewModel.ShowArrowBoards)),
                CreateTabButton("Aftercare", "AfterCares", nameof(ShiftDocketViewModel.ShowAfterCares)),
                CreateTabButton("Sign Off", "SignOff", nameof(ShiftDocketViewModel.ShowSignOff))
            }
        };
    }

    /// <summary>
    /// ShowTabCommand receives the tab's name. selectedPath only drives the bold trigger, and the
    /// tab whose flag is true is shown bold.
    /// </summary>
    private static Button CreateTabButton(string text, string tab, string selectedPath)
    {
        var button = new Button { Text = text, CommandParameter = tab };
        // Only a path is given, so the command is looked up on the binding context the button
        // inherits from the page.
        button.SetBinding(Button.CommandProperty, nameof(ShiftDocketViewModel.ShowTabCommand));
        // Bold applies only while the bound flag is true and is removed when the flag turns false.
        // For example, while ShowVehicles is true only the "Vehicles" button is bold, assuming the
        // view model keeps one flag true at a time.
        button.Triggers.Add(new DataTrigger(typeof(Button))
        {
            Binding = new Binding(selectedPath),
            Value = true,
            Setters = { new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold } }
        });
        return button;
    }

    private View BuildMessage()
    {
        var message = new Label();
        message.SetBinding(Label.TextProperty, nameof(ShiftDocketViewModel.Message));
        // The label hides only while Message equals the empty string and otherwise shows the
        // message text.
        message.Triggers.Add(new DataTrigger(typeof(Label))
        {
            Binding = new Binding(nameof(ShiftDocketViewModel.Message)),
            Value = string.Empty,
            Setters = { new Setter { Property = IsVisibleProperty, Value = false } }
        });
        return message;
    }

    private View BuildShiftDocketDetails()
    {
        var details = new VerticalStackLayout();
        // The whole panel, including the employee list, is visible only while
        // ShowShiftDocketDetails is true.
        details.SetBinding(IsVisibleProperty, nameof(ShiftDocketViewModel.ShowShiftDocketDetails));

        var shiftDateType = new Label();
        // OneWay keeps this label display-only, so no text flows back into ShiftDocketType.
        shiftDateType.SetBinding(Label.TextProperty, nameof(ShiftDocketViewModel.ShiftDateType), BindingMode.OneWay);
        details.Children.Add(shiftDateType);

        AddEditableField(details, "Closure start", nameof(ShiftDocketViewModel.ClosureStartDateTime));
        AddEditableField(details, "Closure finish", nameof(ShiftDocketViewModel.ClosureFinishDateTime));
        AddEditableField(details, "MOA number", nameof(ShiftDocketViewModel.MOANumber));

        var clientLocation = new Label();
        clientLocation.SetBinding(Label.TextProperty, nameof(ShiftDocketViewModel.ClientLocation), BindingMode.OneWay);
        details.Children.Add(clientLocation);

        var siteForeman = new Entry { Placeholder = "Site foreman" };
        siteForeman.SetBinding(Entry.TextProperty, nameof(ShiftDocketViewModel.SiteForeman));
        details.Children.Add(siteForeman);

        var docketNumberCaption = new Label { Text = "Docket number" };
        // The caption and the entry below bind to the same flag, so they appear and hide together.
        docketNumberCaption.SetBinding(IsVisibleProperty, nameof(ShiftDocketViewModel.ShowAppDocketNumberEntry));
        details.Children.Add(docketNumberCaption);

        var docketNumber = new Entry { Placeholder = "Docket number" };
        docketNumber.SetBinding(Entry.TextProperty, nameof(ShiftDocketViewModel.DocketNumber));
        docketNumber.SetBinding(IsVisibleProperty, nameof(ShiftDocketViewModel.ShowAppDocketNumberEntry));
        details.Children.Add(docketNumber);

        var contactEmail = new Entry { Placeholder = "Contact email", Keyboard = Keyboard.Email };
        contactEmail.SetBinding(Entry.TextProperty, nameof(ShiftDocketViewModel.ContactEmail));
        details.Children.Add(contactEmail);

        var purchaseOrderNumber = new Entry { Placeholder = "Purchase order number" };
        purchaseOrderNumber.SetBinding(Entry.TextProperty, nameof(ShiftDocketViewModel.PurchaseOrderNumber));
        details.Children.Add(purchaseOrderNumber);

        var comment = new Editor { Placeholder = "Comment", AutoSize = EditorAutoSizeOption.TextChanges };
        comment.SetBinding(Editor.TextProperty, nameof(ShiftDocketViewModel.Comment));
        details.Children.Add(comment);

        // The indexer looks only in this page's Resources and throws if "EmployeeTemplate" is
        // missing there.
        var employees = new CollectionView { ItemTemplate = (DataTemplate)Resources["EmployeeTemplate"] };
        employees.SetBinding(ItemsView.ItemsSourceProperty, nameof(ShiftDocketViewModel.Employees));
        details.Children.Add(employees);

        return details;
    }

    /// <summary>
    /// The label and the entry bind to the same path. For example, text typed for
    /// ClosureStartDateTime goes back through the entry's default two-way binding, and the label
    /// shows the new value once the view model raises a change notification.
    /// </summary>
    private static void AddEditableField(Layout layout, string caption, string path)
    {
        var value = new Label();
        value.SetBinding(Label.TextProperty, path);
        layout.Children.Add(value);

        var entry = new Entry { Placeholder = caption };
        entry.SetBinding(Entry.TextProperty, path);
        layout.Children.Add(entry);
    }
}
