using System.Windows.Input;
using RennoNia.Models.Shift.Docket;

namespace DorraNor.ViewModels.Shift
{
    /// <summary>
    /// Shift Docket Arrow Board View Model
    /// </summary>
    public class ShiftDocketArrowBoardViewModel : ViewModelBase
    {
        /// <summary>
        /// Owning docket view model. It receives the after-care model built by
        /// AddToAfterCareCommand.
        /// </summary>
        private readonly Docket.ShiftDocketViewModel parent;

        private int _shiftDocketArrowBoardId;
        private string _arrowBoardType;
        private string _rego;
        private bool _canAddToAfterCare;
        private ICommand _addToAfterCareCommand;

        /// <summary>
        /// Shift Docket Arrow Board Identifier
        /// </summary>
        public int ShiftDocketArrowBoardId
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
        /// Arrow Board Type
        /// </summary>
        public string ArrowBoardType
        {
            get { return _arrowBoardType; }
            set
            {
                if (_arrowBoardType == value)
                    return;

                _arrowBoardType = value;
                OnPropertyChanged(nameof(ArrowBoardType));
            }
        }

        /// <summary>
        /// Shift Docket Arrow Board Rego
        /// </summary>
        public string Rego
        {
            get { return _rego; }
            set
            {
                if (_rego == value)
                    return;

                _rego = value;
                OnPropertyChanged(nameof(Rego));
            }
        }

        /// <summary>
        /// Can Add to After Care
        /// </summary>
        public bool CanAddToAfterCare
        {
            get { return _canAddToAfterCare; }
            set
            {
                if (_canAddToAfterCare == value)
                    return;

                _canAddToAfterCare = value;
                OnPropertyChanged(nameof(CanAddToAfterCare));
            }
        }

        /// <summary>
        /// Add To After Care Command
        /// </summary>
        public ICommand AddToAfterCareCommand
        {
            get { return _addToAfterCareCommand; }
            set
            {
                if (_addToAfterCareCommand == value)
                    return;
                _addToAfterCareCommand = value;
                OnPropertyChanged(nameof(AddToAfterCareCommand));
            }
        }

        /// <summary>
        /// Initialise the Shift Docket Arrow Board View Model
        /// </summary>
        /// <param name="parent"></param>
        public ShiftDocketArrowBoardViewModel(Docket.ShiftDocketViewModel parent)
        {
            this.parent = parent;
            // Starts as true. The parent can turn adding off through SetCanAddToAfterCare.
            CanAddToAfterCare = true;
            RegisterCommands();
        }

        /// <summary>
        /// Update the Shift Docket Arrow Board from a Shift Docket Arrow Board Model
        /// </summary>
        /// <param name="model"></param>
        public void Update(ShiftDocketArrowBoardModel model)
        {
            ShiftDocketArrowBoardId = model.ShiftDocketArrowBoardId;
            ArrowBoardType = model.Type;
            Rego = model.Rego;
        }

        /// <summary>
        /// Set Can Add to After Care
        /// </summary>
        /// <param name="canAdd"></param>
        public void SetCanAddToAfterCare(bool canAdd)
        {
            CanAddToAfterCare = canAdd;
        }

        private void RegisterCommands()
        {
            AddToAfterCareCommand = new Command(AddToAfterCare);
        }

        private void AddToAfterCare()
        {
            parent.AddToAfterCare(GetShiftDocketAfterCareModel());
        }

        /// <summary>
        /// Builds a new, unsaved after-care row for this board. It has no ShiftDocketAfterCareId
        /// and no EquipmentId, so the after-care Update may preselect the docket's only vehicle.
        /// The board's rego is used as the equipment text, and the quantity is fixed at 1.
        /// EnableQuantity false makes equipment selection optional for that row.
        /// </summary>
        private ShiftDocketAfterCareModel GetShiftDocketAfterCareModel()
        {
            return new ShiftDocketAfterCareModel
            {
                ShiftDocketArrowBoardId = ShiftDocketArrowBoardId,
                Equipment = Rego,
                Quantity = 1,
                EnableQuantity = false
            };
        }
    }
}
