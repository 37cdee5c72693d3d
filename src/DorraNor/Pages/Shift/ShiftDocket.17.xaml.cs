using RennoNia.Models;

namespace DorraNor.Pages.Shift;

[QueryProperty("ShiftDocketId", "shiftDocketId")]
[QueryProperty("IgnoreIncompleteChecklists", "iic")]
public partial class ShiftDocket : ContentPage
{
    // this constructor is used internally by MAUI
    public ShiftDocket()
    {
        InitializeComponent();
    }
    
    /// <summary>
    /// Builds the page from data the caller already holds, so the lists, lookup and default
    /// equipment are passed straight to the view model.
    /// </summary>
    public ShiftDocket(List<TimesheetModel> cachedSelectedTimes, List<PhraseItemModel> cachedDrivers, List<PhraseItemModel> cachedVehicles, 
        List<JobOperationItemModel> cachedJobOperations, AfterCareBulkLookupResult cachedAfterCareBulkLookupResult, List<PhraseItemModel> cachedDefaultAfterCareEquip)
    {
        // Must run before InitializeViewModel so the controls the view model binds to already
        // exist.
        InitializeComponent();
        InitializeViewModel(null, cachedSelectedTimes, cachedDrivers, cachedVehicles, 
            cachedJobOperations, cachedAfterCareBulkLookupResult, cachedDefaultAfterCareEquip);
    }
}
