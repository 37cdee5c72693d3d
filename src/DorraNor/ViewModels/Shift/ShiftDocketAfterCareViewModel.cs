/*
 * Holds one editable after-care row of a shift docket and converts it to and from a
 * ShiftDocketAfterCareModel. Update copies a model's fields in and looks up the matching equipment
 * and vehicle items in the parent docket's Equipments and ShiftDocketVehicleItems lists. GetData
 * builds a fresh model back out from the current selections. Quantity and SelectedEquipment are
 * Validatable wrappers registered in Validatables, and whether equipment is required follows
 * EnableQuantity. The Updating flag brackets Update so the equipment rule is applied once, after
 * every field has been loaded.
 */
using System.Windows.Input;
using RennoNia.Models;
using RennoNia.Models.Extensions;
using RennoNia.Models.Shift.Docket;
using DorraNor.Validations;

namespace DorraNor.ViewModels.Shift
{
    /// <summary>
    /// Shift Docket After Care View Model
    /// </summary>
    public partial class ShiftDocketAfterCareViewModel : ViewModelBase
    {
        /// <summary>
        /// Owning docket view model, set once in the constructor; Update reads its lookup lists,
        /// and the remove command hands this row back to it.
        /// </summary>
        private readonly Docket.ShiftDocketViewModel parent;

        private int? _shiftDocketAfterCareId;
        private int? _equipmentId;
        private string _equipment;
        private int? _shiftDocketArrowBoardId;
        private int? _shiftDocketVehicleId;
        private string _shiftDocketVehicleRego;
        /// <summary>
        /// Quantity is kept as entered text; Initialize attaches a required rule and a minimum-of-1
        /// number rule, and GetData parses the text into a short.
        /// </summary>
        private Validatable<string> _quantity;
        private DateTime? _pickupDate;
        private bool _replacement;
        private bool _enableQuantity;
        private bool _deleted;
        /// <summary>
        /// Wraps the chosen equipment item so its required rule can be switched on or off by
        /// SetAfterCareValidations without replacing the wrapper.
        /// </summary>
        private Validatable<PhraseItemModel> _selectedEquipment;
        private PhraseItemModel _selectedShiftDocketVehicle;
        private ICommand _removeAfterCareCommand;
        private ICommand _clearAfterCareCommand;

        /// <summary>
        /// Shift Docket After Care Identifier
        /// </summary>
        public int? ShiftDocketAfterCareId
        {
            get { return _shiftDocketAfterCareId; }
            set
            {
                if (_shiftDocketAfterCareId == value)
                    return;
                _shiftDocketAfterCareId = value;
                OnPropertyChanged(nameof(ShiftDocketAfterCareId));
            }
        }

        /// <summary>
        /// Equipment Id
        /// </summary>
        public int? EquipmentId
        {
            get { return _equipmentId; }
            set
            {
                if (_equipmentId == value)
                    return;
                _equipmentId = value;
                OnPropertyChanged(nameof(EquipmentId));
            }
        }

        /// <summary>
        /// Equipment
        /// </summary>
        public string Equipment
        {
            get { return _equipment; }
            set
            {
                if (_equipment == value)
                    return;
                _equipment = value;
                OnPropertyChanged(nameof(Equipment));
            }
        }

        /// <summary>
        /// Shift Docket Arrow Board Id
        /// </summary>
        public int? ShiftDocketArrowBoardId
        {
            get { return _shiftDocketArrowBoardId; }
            set
            {
                if (_shiftDocketArrowBoardId == value)
                    return;
                _shiftDocketArrowBoardId = value;
                OnPropertyChanged(nameof(ShiftDocketArrowBoardId));
            }
        }

        /// <summary>
        /// Shift Docket Vehicle Id
        /// </summary>
        public int? ShiftDocketVehicleId
        {
            get { return _shiftDocketVehicleId; }
            set
            {
                if (_shiftDocketVehicleId == value)
                    return;
                _shiftDocketVehicleId = value;
                OnPropertyChanged(nameof(ShiftDocketVehicleId));
            }
        }

        /// <summary>
        /// Shift Docket Vehicle Rego
        /// </summary>
        public string ShiftDocketVehicleRego
        {
            get { return _shiftDocketVehicleRego; }
            set
            {
                if (_shiftDocketVehicleRego == value)
                    return;
                _shiftDocketVehicleRego = value;
                OnPropertyChanged(nameof(ShiftDocketVehicleRego));
            }
        }

        /// <summary>
        /// Quantity
        /// </summary>
        public Validatable<string> Quantity
        {
            get { return _quantity; }
            set
            {
                if (_quantity == value)
                    return;
                _quantity = value;
                OnPropertyChanged(nameof(Quantity));
            }
        }

        /// <summary>
        /// Pickup Date
        /// </summary>
        public DateTime? PickupDate
        {
            get { return _pickupDate; }
            set
            {
                if (_pickupDate == value)
                    return;
                _pickupDate = value;
                OnPropertyChanged(nameof(PickupDate));
            }
        }

        /// <summary>
        /// Replacement
        /// </summary>
        public bool Replacement
        {
            get { return _replacement; }
            set
            {
                if (_replacement == value)
                    return;
                _replacement = value;
                OnPropertyChanged(nameof(Replacement));
            }
        }

        /// <summary>
        /// Enable Quantity
        /// </summary>
        public bool EnableQuantity
        {
            get { return _enableQuantity; }
            set
            {
                // Because of the early return, assigning the current value again does not re-run
                // SetAfterCareValidations.
                if (_enableQuantity == value)
                    return;
                _enableQuantity = value;
                OnPropertyChanged(nameof(EnableQuantity));
                // Every real change re-applies the equipment requirement, except while Update is
                // running. For example, switching to false makes SelectedEquipment optional.
                SetAfterCareValidations();
            }
        }

        /// <summary>
        /// Deleted
        /// </summary>
        public bool Deleted
        {
            get { return _deleted; }
            set
            {
                if (_deleted == value)
                    return;
                _deleted = value;
                OnPropertyChanged(nameof(Deleted));
            }
        }

        /// <summary>
        /// Row Version
        /// </summary>
        public byte[] RowVersion { get; set; }

        /// <summary>
        /// Updating
        /// </summary>
        public bool Updating { get; set; }

        /// <summary>
        /// Selected Equipment
        /// </summary>
        public Validatable<PhraseItemModel> SelectedEquipment
        {
            get { return _selectedEquipment; }
            set
            {
                if (_selectedEquipment == value)
                    return;
                _selectedEquipment = value;
                OnPropertyChanged(nameof(SelectedEquipment));
            }
        }

        /// <summary>
        /// Selected Shift Docket Vehicle
        /// </summary>
        public PhraseItemModel SelectedShiftDocketVehicle
        {
            get { return _selectedShiftDocketVehicle; }
            set
            {
                if (_selectedShiftDocketVehicle == value)
                    return;
                _selectedShiftDocketVehicle = value;
                OnPropertyChanged(nameof(SelectedShiftDocketVehicle));
            }
        }

        /// <summary>
        /// Remove After Care Command
        /// </summary>
        public ICommand RemoveAfterCareCommand
        {
            get { return _removeAfterCareCommand; }
            set
            {
                if (_removeAfterCareCommand == value)
                    return;
                _removeAfterCareCommand = value;
                OnPropertyChanged(nameof(RemoveAfterCareCommand));
            }
        }

        /// <summary>
        /// Clear After Care Command
        /// </summary>
        public ICommand ClearAfterCareCommand
        {
            get { return _clearAfterCareCommand; }
            set
            {
                if (_clearAfterCareCommand == value)
                    return;
                _clearAfterCareCommand = value;
                OnPropertyChanged(nameof(ClearAfterCareCommand));
            }
        }

        /// <summary>
        /// Initialise the Shift Docket After Care View Model
        /// </summary>
        /// <param name="parent"></param>
        public ShiftDocketAfterCareViewModel(Docket.ShiftDocketViewModel parent)
        {
            this.parent = parent;
            // Initialize must run before EnableQuantity is set. The field starts false, so
            // assigning true goes through the setter, and SetAfterCareValidations then uses
            // SelectedEquipment, which only exists after Initialize.
            Initialize();
            EnableQuantity = true;
            RegisterCommands();
        }

        /// <summary>
        /// Update the Shift Docket After Care from a Shift Docket After Care Model
        /// </summary>
        /// <param name="model"></param>
        public void Update(ShiftDocketAfterCareModel model)
        {
            // Raised first so that assigning EnableQuantity below does not reset validation
            // partway through the load.
            Updating = true;

            ShiftDocketAfterCareId = model.ShiftDocketAfterCareId;
            // Widens the model's nullable Id into this int? property; a null Id stays null.
            EquipmentId = model.EquipmentId != null ? (int)model.EquipmentId : null;
            Equipment = model.Equipment;
            ShiftDocketArrowBoardId = model.ShiftDocketArrowBoardId;
            ShiftDocketVehicleId = model.ShiftDocketVehicleId;
            ShiftDocketVehicleRego = model.ShiftDocketVehicleRego;
            // Only the Value of the existing Validatable changes, so the rules from Initialize
            // stay attached. A model with no quantity leaves the text null, and 5 becomes "5".
            Quantity.Value = model.Quantity.HasValue ? model.Quantity.ToString() : null;
            PickupDate = model.PickupDate.ToDateTime();
            Replacement = model.Replacement;
            EnableQuantity = model.EnableQuantity;

            if (EquipmentId != null)
            {
                // SingleOrDefault throws if two parent items share this Id. If none match,
                // SelectedEquipment keeps whatever value it already held.
                PhraseItemModel equipment = parent.Equipments.SingleOrDefault(e => e.Id == EquipmentId.Value);
                if (equipment != null)
                {
                    SelectedEquipment.Value = equipment;
                }
            }
            if (ShiftDocketVehicleId != null)
            {
                // The same lookup is done against the docket's vehicle list; with no match, the
                // current selection is kept.
                PhraseItemModel shiftDocketVehicle = parent.ShiftDocketVehicleItems.SingleOrDefault(e => e.Id == ShiftDocketVehicleId);
                if (shiftDocketVehicle != null)
                {
                    SelectedShiftDocketVehicle = shiftDocketVehicle;
                }
            }
            else if (model.ShiftDocketAfterCareId == null && parent.ShiftDocketVehicleItems.Count == 1)
            {
                // A new row, which has no after-care Id and no vehicle, defaults to the docket's
                // only vehicle. With zero or several vehicles, nothing is picked.
                SelectedShiftDocketVehicle = parent.ShiftDocketVehicleItems.First();
            }
            RowVersion = model.RowVersion;

            Updating = false;

            // Updating is false again, so this call now applies the equipment requirement for the
            // EnableQuantity value just loaded.
            SetAfterCareValidations();
        }

        /// <summary>
        /// Get the data from the Shift Docket After Care View model as a Shift Docket After Care Model
        /// </summary>
        /// <returns></returns>
        public ShiftDocketAfterCareModel GetData()
        {
            // Each call builds a new model. The equipment and vehicle Ids come from the current
            // selections rather than from the EquipmentId and ShiftDocketVehicleId properties, and
            // the vehicle rego is not written back.
            ShiftDocketAfterCareModel model = new ShiftDocketAfterCareModel();
            model.ShiftDocketAfterCareId = ShiftDocketAfterCareId;
            model.ShiftDocketArrowBoardId = ShiftDocketArrowBoardId;
            model.Equipment = Equipment;
            model.PickupDate = PickupDate.ToDateString();
            model.Replacement = Replacement;
            model.EnableQuantity = EnableQuantity;
            model.Deleted = Deleted;

            // Convert.ToInt16 throws on non-numeric text; the quantity is converted to the
            // model's short.
            short? quantity = null;
            // Null or empty text gives a null quantity, so "" maps to null while "3" maps to 3.
            if (!string.IsNullOrEmpty(Quantity.Value))
            {
                quantity = Convert.ToInt16(Quantity.Value);
            }

            if (SelectedEquipment.Value != null)
            {
                // The equipment Id is converted to the model's short as well.
                model.EquipmentId = Convert.ToInt16(SelectedEquipment.Value.Id);
            }

            // With no vehicle selected, the model's ShiftDocketVehicleId keeps its default value.
            if (SelectedShiftDocketVehicle != null)
            {
                model.ShiftDocketVehicleId = SelectedShiftDocketVehicle.Id;
            }

            model.Quantity = quantity;
            model.RowVersion = RowVersion;

            return model;
        }

        private void Initialize()
        {
            // This is the lowest accepted quantity, and it also feeds the range error text, which
            // reads "Min. 1 Quantity required.".
            int minValue = 1;
            Quantity = new Validatable<string>();
            Quantity.ValidationRules.Add(new RequiredValidationRule<string>
            {
                DataType = RennoNia.Models.Enums.DataTypes.Text,
                Error = "Quantity is required."
            });

            Quantity.ValidationRules.Add(new NumberValidationRule<string>
            {
                DataType = RennoNia.Models.Enums.DataTypes.Number,
                ValidateRange = true,
                MinValue = minValue,
                RangeError = $"Min. {minValue} Quantity required."
            });

            // The wrapper is created once and never replaced; later code only sets its Value or
            // toggles its requirement.
            SelectedEquipment = new Validatable<PhraseItemModel>();
            SelectedEquipment.ValidationRules.Add(new RequiredValidationRule<PhraseItemModel>
            {
                DataType = RennoNia.Models.Enums.DataTypes.DropDownList,
                Error = "Equipment is required."
            });

            // Only these two fields are added to Validatables; the other properties carry no
            // rules.
            Validatables.Add(Quantity);
            Validatables.Add(SelectedEquipment);
        }

        private void RegisterCommands()
        {
            // Removal is delegated to the parent, which owns the collection of rows; the row
            // passes itself so the parent can find it.
            RemoveAfterCareCommand = new Command(() => 
            {
                parent.RemoveAfterCare(this);
            });

            // The command parameter is a field name, and ClearAfterCare decides what that name
            // clears.
            ClearAfterCareCommand = new Command<string>((field) => 
            {
                ClearAfterCare(field);
            });
        }

        private void ClearAfterCare(string field)
        {
            // Names other than the three handled, including null, fall through to default and
            // change nothing. Clearing equipment sets the wrapper's Value, so its validation rules
            // remain in place.
            switch (field)
            {
                case "Equipment":
                    SelectedEquipment.Value = null;
                    break;
                case "PickupDate":
                    PickupDate = null;
                    break;
                case "ShiftDocketVehicle":
                    SelectedShiftDocketVehicle = null;
                    break;
                default: 
                    break;
            }
        }
        private void SetAfterCareValidations()
        {
            // Update sets Updating while it loads fields and calls this method again when it
            // finishes, so skipping here loses no state.
            if (Updating)
                return;
            // Equipment is required exactly when quantity is enabled. A model built with
            // EnableQuantity false, as arrow-board rows are, therefore leaves equipment optional.
            SelectedEquipment.SetRequired(EnableQuantity);
        }
    }
}
