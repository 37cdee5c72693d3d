/*
 * Holds one weekday's day and night availability for an employee as a bindable view model,
 * tracking edits against the values last loaded from a model. Update copies a model in and sets
 * each current flag and its original to the same value, so IsModified starts false. Each flag
 * setter raises a change for IsModified as well as for itself, so bound views refresh the modified
 * state.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RennoNia.Models.Core;
using RennoNia.Models.Employee.Availability;

namespace VelreTec.ViewModels.Employee.Availability;

public class EmployeeAvailabilityViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    public LinkedItem? EmployeeAvailability { get; set; }

    public byte WeekDay { get; set; }

    public string? WeekDayName { get; set; }

    bool _availableDayOriginalValue;
    public bool AvailableDayOriginalValue
    {
        get { return _availableDayOriginalValue; }
        set
        {
            // Returning early on an equal value means no notifications are raised.
            if (_availableDayOriginalValue == value) return;

            _availableDayOriginalValue = value;
            OnPropertyChanged(nameof(IsModified));
            OnPropertyChanged();
        }
    }

    bool _availableNightOriginalValue;
    public bool AvailableNightOriginalValue
    {
        get { return _availableNightOriginalValue; }
        set
        {
            if (_availableNightOriginalValue == value) return;

            _availableNightOriginalValue = value;
            OnPropertyChanged(nameof(IsModified));
            OnPropertyChanged();
        }
    }

    bool _availableDay;
    public bool AvailableDay
    {
        get { return _availableDay; }
        set
        {
            if (_availableDay == value) return;

            _availableDay = value;
            OnPropertyChanged(nameof(IsModified));
            OnPropertyChanged();
        }
    }

    bool _availableNight;
    public bool AvailableNight
    {
        get { return _availableNight; }
        set
        {
            if (_availableNight == value) return;

            _availableNight = value;
            OnPropertyChanged(nameof(IsModified));
            OnPropertyChanged();
        }
    }

    string? _availabilityWarning;
    public string? AvailabilityWarning
    {
        get { return _availabilityWarning; }
        set
        {
            // Ordinal comparison means a change only in letter case still counts as a change and
            // notifies.
            if (String.Equals(_availabilityWarning, value, StringComparison.Ordinal)) return;

            _availabilityWarning = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// True when either current flag differs from its original. For example, an original day of
    /// false and AvailableDay set to true gives true, and setting it back to false gives false
    /// again.
    /// </summary>
    public bool IsModified => AvailableDayOriginalValue != AvailableDay || AvailableNightOriginalValue != AvailableNight;

    public EmployeeAvailabilityViewModel()
        : base()
    {
        // These assign false to fields that are already false, so the early returns fire and no
        // events are raised.
        AvailableDayOriginalValue = false;
        AvailableDay = false;

        AvailableNightOriginalValue = false;
        AvailableNight = false;
    }

    public void Update(EmployeeAvailabilityModel model)
    {
        EmployeeAvailability = model.EmployeeAvailability;
        WeekDay = model.WeekDay;
        WeekDayName = model.WeekDayName;
        // Between these paired assignments the current and original values can briefly differ, so
        // IsModified notifications may fire before the pair matches again.
        AvailableDay = model.AvailableDay;
        AvailableDayOriginalValue = model.AvailableDay;
        AvailableNight = model.AvailableNight;
        AvailableNightOriginalValue = model.AvailableNight;
        AvailabilityWarning = model.AvailabilityWarning;
    }

    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
