using DorraNor.ViewModels.Shift;

using DorraNor.ViewModels.Shift.Docket;

using Syncfusion.Maui.PdfViewer;

namespace DorraNor.Pages.Shift;

[QueryProperty(nameof(ShiftDocketId), "shiftDocketId")]
[QueryProperty(nameof(IgnoreIncompleteChecklists), "iic")]
public partial class ShiftDocket : ContentPage
{
    /// <summary>
    /// Bindings here carry no Source, so they resolve against the page's BindingContext, which must
    /// be a ShiftDocketViewModel for every path below to find its property.
    /// </summary>
    private View BuildDocketLayout()
    {
        var tabs = new HorizontalStackLayout
        {
            Children =
            {
                CreateTabButton(nameof(ShiftDocketViewModel.ShowShiftDocketDetails)),
                CreateTabButton(nameof(ShiftDocketViewModel.ShowEmployees)),
                CreateTabButton(nameof(ShiftDocketViewModel.ShowVehicles)),
                CreateTabButton(nameof(ShiftDocketViewModel.ShowArrowBoards)),
                CreateTabButton(nameof(ShiftDocketViewModel.ShowAfterCares)),
                CreateTabButton(nameof(ShiftDocketViewModel.ShowSignOff)),
            }
        };

        var details = new VerticalStackLayout();
        details.SetBinding(IsVisibleProperty, nameof(ShiftDocketViewModel.ShowShiftDocketDetails));

        var shiftDateType = new Label();
        // OneWay keeps the date type display-only; the entries below use the property's default
        // mode, which for Entry text is two-way.
        shiftDateType.SetBinding(Label.TextProperty, nameof(ShiftDocketViewModel.ShiftDateType), BindingMode.OneWay);
        details.Children.Add(shiftDateType);

        AddLabelAndEntry(details, nameof(ShiftDocketViewModel.ClosureStartDateTime));
        AddLabelAndEntry(details, nameof(ShiftDocketViewModel.ClosureFinishDateTime));
        AddLabelAndEntry(details, nameof(ShiftDocketViewModel.MOANumber));

        var clientLocation = new Label();
        clientLocation.SetBinding(Label.TextProperty, nameof(ShiftDocketViewModel.ClientLocation), BindingMode.OneWay);
        details.Children.Add(clientLocation);

        AddLabelAndEntry(details, nameof(ShiftDocketViewModel.JobTitle));

        var siteForeman = new Entry();
        siteForeman.SetBinding(Entry.TextProperty, nameof(ShiftDocketViewModel.SiteForeman));
        details.Children.Add(siteForeman);

        var docketNumber = new Entry();
        // The docket and order number entries share the ShowAppDocketNumberEntry flag, so they
        // always appear and hide together.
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

        return new VerticalStackLayout
        {
            Children = { tabs, details, employees }
        };
    }

    private static Button CreateTabButton(string selectedPropertyName)
    {
        var button = new Button();
        // Every tab button binds the same ShowTabCommand and sets no CommandParameter, so the
        // buttons differ only in which flag their trigger watches.
        button.SetBinding(Button.CommandProperty, nameof(ShiftDocketViewModel.ShowTabCommand));
        // The trigger only bolds the button while its flag is true; when the flag turns false the
        // trigger reverts the font, so the view model must keep one flag true for a tab to look
        // selected.
        button.Triggers.Add(new DataTrigger(typeof(Button))
        {
            Binding = new Binding(selectedPropertyName),
            Value = true,
            Setters = { new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold } }
        });
        return button;
    }

    private static void AddLabelAndEntry(Layout container, string propertyName)
    {
        var label = new Label();
        // Label and entry bind the same property, so the label shows the value itself, not a
        // caption, and follows every edit.
        label.SetBinding(Label.TextProperty, propertyName);
        container.Children.Add(label);

        var entry = new Entry();
        entry.SetBinding(Entry.TextProperty, propertyName);
        container.Children.Add(entry);
    }
}
