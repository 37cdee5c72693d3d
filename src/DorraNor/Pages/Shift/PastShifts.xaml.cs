/*
 * Code-behind for a page of past shifts: it sets up the list view model, limits the date picker to
 * yesterday or earlier, reloads the list each time the page appears, and opens a shift's details
 * from a button tap.
 */
using RennoNia.Models.Extensions;
using DorraNor.Services;
using DorraNor.ViewModels.Shift;

namespace DorraNor.Pages.Shift
{
    public partial class PastShifts
    {
        public PastShifts()
        {
            this.InitializeComponent();

            BindingContext = new PastShiftListViewModel();

            // Using only the date means yesterday is the latest day that can be picked.
            dpShiftDate.MaximumDate = DateTime.Now.AddDays(-1).Date;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            (BindingContext as PastShiftListViewModel).OnLoad();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private async void btnDetails_Clicked(object sender, EventArgs e)
        {
            var shiftId = (sender as Button).CommandParameter.GetValue<int>();

            var vm = (BindingContext as PastShiftListViewModel);

            // With no matching shift, the tap does nothing.
            var shift = vm.PastShifts.SingleOrDefault(s => s.Shift.Id == shiftId);

            if (shift != null && shift.ShiftEmployee.HasValue())
            {
                vm.Busy = true;

                var readOnly = !shift.Editable;

                // Busy stays set until navigation finishes.
                await NavigationService.NavigateTo($"ShiftDetails?shiftId={shiftId}&shiftEmployeeId={shift.ShiftEmployee.Id.Value}&readOnly={readOnly}");

                vm.Busy = false;
            }
        }
    }
}
