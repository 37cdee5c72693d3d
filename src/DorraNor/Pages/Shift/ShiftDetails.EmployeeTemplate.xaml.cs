/*
 * Builds the item template that lays out one employee assigned to a shift as a vertical stack:
 * their name, a read-only meet-at-site checkbox with its text, depot and site start dates and
 * times, a phone row and the license. Each control binds to a ShiftEmployeeViewModel, which is the
 * row's own BindingContext. The call actions reach up to the page's ShiftDetailsViewModel for
 * their command. The QueryProperty attributes map the navigation query keys shiftId,
 * shiftEmployeeId and readOnly onto page properties.
 */
using CommunityToolkit.Maui.Converters;
using DorraNor.ViewModels.Shift;
using DorraNor.Models;

namespace DorraNor.Pages.Shift;

[QueryProperty(nameof(ShiftId), "shiftId")]
[QueryProperty(nameof(ShiftEmployeeId), "shiftEmployeeId")]
[QueryProperty(nameof(ReadOnly), "readOnly")]
public partial class ShiftDetails : ContentPage
{
    // Item layout for one employee assigned to the shift.
    private static DataTemplate CreateShiftEmployeeTemplate()
    {
        // The factory lambda runs each time the template creates a row, so every row gets its own
        // fresh set of controls and bindings.
        return new DataTemplate(() =>
        {
            var employeeName = new Label { FontAttributes = FontAttributes.Bold };
            // These typed bindings name no source, so they resolve against the row's
            // BindingContext, which is that item's ShiftEmployeeViewModel.
            employeeName.SetBinding(Label.TextProperty, static (ShiftEmployeeViewModel vm) => vm.EmployeeName);

            var meetAtSiteText = new Label();
            meetAtSiteText.SetBinding(Label.TextProperty, static (ShiftEmployeeViewModel vm) => vm.MeetAtSiteText);

            // The checkbox is disabled so that it only reflects MeetAtSite; users cannot toggle it
            // from the list.
            var meetAtSite = new CheckBox { IsEnabled = false };
            meetAtSite.SetBinding(CheckBox.IsCheckedProperty, static (ShiftEmployeeViewModel vm) => vm.MeetAtSite);

            var depotStartTime = new Label();
            depotStartTime.SetBinding(Label.TextProperty, static (ShiftEmployeeViewModel vm) => vm.DepotStartTime);

            var depotStartDate = new Label();
            depotStartDate.SetBinding(Label.TextProperty, static (ShiftEmployeeViewModel vm) => vm.DepotStartDateText);

            var siteStartTime = new Label();
            siteStartTime.SetBinding(Label.TextProperty, static (ShiftEmployeeViewModel vm) => vm.SiteStartTime);

            var siteStartDate = new Label();
            siteStartDate.SetBinding(Label.TextProperty, static (ShiftEmployeeViewModel vm) => vm.SiteStartDateText);

            var phoneNumber = new Label();
            phoneNumber.SetBinding(Label.TextProperty, static (ShiftEmployeeViewModel vm) => vm.PhoneNumber);

            // The page's MakeCallCommand is found on the nearest ancestor whose BindingContext is the
            // shift details view model, while the row's number stays the parameter.
            var pageContext = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ShiftDetailsViewModel));

            var phoneTap = new TapGestureRecognizer();
            // The phone number travels as the command parameter, so the command receives the
            // number itself rather than the view model.
            phoneTap.SetBinding(TapGestureRecognizer.CommandProperty, static (ShiftDetailsViewModel vm) => vm.MakeCallCommand, source: pageContext);
            // Unlike the command binding above, the parameter binding has no source, so it reads
            // the row's own PhoneNumber.
            phoneTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, static (ShiftEmployeeViewModel vm) => vm.PhoneNumber);
            phoneNumber.GestureRecognizers.Add(phoneTap);

            var callButton = new Button { Text = "Call" };
            // The Call button binds the same command and parameter as the tap on the number, so
            // tapping the number and pressing Call both do the same thing.
            callButton.SetBinding(Button.CommandProperty, static (ShiftDetailsViewModel vm) => vm.MakeCallCommand, source: pageContext);
            callButton.SetBinding(Button.CommandParameterProperty, static (ShiftEmployeeViewModel vm) => vm.PhoneNumber);

            var messageButton = new Button { Text = "Message" };
            messageButton.SetBinding(Button.CommandParameterProperty, static (ShiftEmployeeViewModel vm) => vm.PhoneNumber);

            var phoneRow = new HorizontalStackLayout
            {
                Spacing = 8,
                Children = { phoneNumber, callButton, messageButton }
            };
            // InvertedBoolConverter turns a true HidePhoneNumber into IsVisible false, which hides
            // the number and both buttons together; when HidePhoneNumber is false, the row is
            // shown.
            phoneRow.SetBinding(VisualElement.IsVisibleProperty, static (ShiftEmployeeViewModel vm) => vm.HidePhoneNumber,
                converter: new InvertedBoolConverter());

            var license = new Label();
            license.SetBinding(Label.TextProperty, static (ShiftEmployeeViewModel vm) => vm.License);

            // In each start row the date comes before the time, and the two sit side by side with
            // a spacing of 8.
            return new VerticalStackLayout
            {
                Spacing = 4,
                Children =
                {
                    employeeName,
                    new HorizontalStackLayout { Children = { meetAtSite, meetAtSiteText } },
                    new HorizontalStackLayout { Spacing = 8, Children = { depotStartDate, depotStartTime } },
                    new HorizontalStackLayout { Spacing = 8, Children = { siteStartDate, siteStartTime } },
                    phoneRow,
                    license
                }
            };
        });
    }
}
