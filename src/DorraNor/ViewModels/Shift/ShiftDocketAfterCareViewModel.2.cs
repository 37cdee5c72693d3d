using System.Windows.Input;
using RennoNia.Models;
using DorraNor.Pages.Shift;
using DorraNor.Validations;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Layouts;
using MvvmHelpers;
using Syncfusion.Maui.PdfViewer;

namespace DorraNor.ViewModels.Shift;

/// <summary>
/// One after-care entry row; it raises change notifications itself because it derives from
/// BindableObject rather than a toolkit base.
/// </summary>
public class ShiftDocketAfterCareViewModel : BindableObject
{
    /// <summary>
    /// Back-reference to the owning docket view model, null until that view model assigns it.
    /// </summary>
    public ShiftDocketViewModel? ShiftDocketViewModel { get; set; }
    
    #region "Header"
    
    /// <summary>
    /// Auto-property with no backing field, so only the SelectedEquipment setter re-notifies
    /// bindings for it; setting it directly raises nothing.
    /// </summary>
    public bool EnableQuantity { get; set; } = true;
    
    public string Equipment { get; set; } = "";
    #endregion

    public bool IsEquipmentFocused
    {
        get => _isEquipmentFocused;
        set
        {
            // Every setter returns early on an equal value so a two-way binding does not loop or
            // raise redundant notifications.
            if (_isEquipmentFocused == value) return;
            _isEquipmentFocused = value;
            OnPropertyChanged(nameof(IsEquipmentFocused));
        }
    }
    
    public bool IsLocationFocused
    {
        get => _isLocationFocused;
        set
        {
            if (_isLocationFocused == value) return;
            _isLocationFocused = value;
            OnPropertyChanged(nameof(IsLocationFocused));
        }
    }
    
    public bool IsQuantityFocused
    {
        get => _isQuantityFocused;
        set
        {
            
            if (_isQuantityFocused == value) return;
            _isQuantityFocused = value;
            OnPropertyChanged(nameof(IsQuantityFocused));
        }
    }

    private bool _isLocationFocused;
    
    private bool _isQuantityFocused;

    private bool _isEquipmentFocused;
    
    #region "Footer"
    
    public Validatable<PhraseItemModel>? SelectedEquipment
    {
        get => _selectedEquipment;
        set
        {
            // Compares by reference, so assigning a new Validatable wrapping the same item still
            // counts as a change.
            if (_selectedEquipment == value) return;
            _selectedEquipment = value;
            OnPropertyChanged(nameof(SelectedEquipment));
            // Equipment choice can change whether quantity is editable, so the quantity binding is
            // refreshed here.
            OnPropertyChanged(nameof(EnableQuantity));
        }
    }
    
    public Validatable<string>? Quantity
    {
        get => _quantity;
        set
        {
            if (_quantity == value) return;
            _quantity = value;
            OnPropertyChanged(nameof(Quantity));
        }
    }
    
    public bool Replacement
    {
        get => _replacement;
        set
        {
            if (_replacement == value) return;
            _replacement = value;
            OnPropertyChanged(nameof(Replacement));
        }
    }

    public DateTime? PickupDate
    {
        get => _pickupDate;
        set
        {
            if (_pickupDate == value) return;
            _pickupDate = value;
            OnPropertyChanged(nameof(PickupDate));
        }
    }
    #endregion

    public PhraseItemModel? SelectedShiftDocketVehicle
    {
        get => _selectedShiftDocketVehicle;
        set
        {
            if (_selectedShiftDocketVehicle == value) return;
            _selectedShiftDocketVehicle = value;
            OnPropertyChanged(nameof(SelectedShiftDocketVehicle));
        }
    }

    /// <summary>
    /// Day without leading zero, abbreviated month, four-digit year, e.g. "5 Mar 2025".
    /// </summary>
    public string DisplayDateFormat { get; set; } = "d MMM yyyy";

    public ICommand? ClearAfterCareCommand { get; set; }
    
    public ICommand? RemoveAfterCareCommand { get; set; }

    private DateTime? _pickupDate;

    private Validatable<PhraseItemModel>? _selectedEquipment;
    
    private Validatable<string>? _quantity;

    private bool _replacement;

    private PhraseItemModel? _selectedShiftDocketVehicle;
}
