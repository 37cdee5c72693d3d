/*
 * Keeps three focus flags for an entry row's equipment, location and quantity inputs, each raising
 * a change notification only when its value actually changes, and holds a nullable reference to a
 * docket view model.
 */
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
/// Focus flags of one after-care entry row.
/// </summary>
public partial class ShiftDocketAfterCareViewModel
{
    public Docket.ShiftDocketViewModel? ShiftDocketViewModel { get; set; }

    public bool IsEquipmentFocused
    {
        get => _isEquipmentFocused;
        set
        {
            // Skipping equal values means setting true on a field that is already true raises no
            // PropertyChanged event.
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

    /// <summary>
    /// These backing fields default to false, so every flag starts unfocused until a setter changes
    /// it.
    /// </summary>
    private bool _isLocationFocused;
    
    private bool _isQuantityFocused;

    private bool _isEquipmentFocused;
}
