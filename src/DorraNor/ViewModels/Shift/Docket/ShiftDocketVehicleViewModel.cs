using RennoNia.Models.Shift.Docket;

namespace DorraNor.ViewModels.Shift.Docket
{
    /// <summary>
    /// Holds one vehicle on a shift docket. Whether a roof-mounted arrow board was used is kept as
    /// two separate flags, so "not answered" can be told apart from "no".
    /// </summary>
    public class ShiftDocketVehicleViewModel : ViewModelBase
    {
        #region Bindable Properties

        /// <summary>
        /// Backing field for the ShiftDocketVehicleId property.
        /// </summary>
        private int shiftDocketVehicleId;
        /// <summary>
        /// The ShiftDocketVehicleId
        /// </summary>
        public int ShiftDocketVehicleId
        {
            get => shiftDocketVehicleId;
            set
            {
                if (shiftDocketVehicleId == value)
                    return;
                shiftDocketVehicleId = value;
                OnPropertyChanged(nameof(ShiftDocketVehicleId));
            }
        }

        /// <summary>
        /// Backing field for the VehicleType property.
        /// </summary>
        private string vehicleType;
        /// <summary>
        /// The VehicleType
        /// </summary>
        public string VehicleType
        {
            get => vehicleType;
            set
            {
                if (string.Equals(vehicleType, value, StringComparison.Ordinal))
                    return;
                vehicleType = value;
                OnPropertyChanged(nameof(VehicleType));
            }
        }

        /// <summary>
        /// Backing field for the Rego property.
        /// </summary>
        private string rego;
        /// <summary>
        /// The Rego
        /// </summary>
        public string Rego
        {
            get => rego;
            set
            {
                if (string.Equals(rego, value, StringComparison.Ordinal))
                    return;
                rego = value;
                OnPropertyChanged(nameof(Rego));
            }
        }

        /// <summary>
        /// Backing field for the Driver property.
        /// </summary>
        private string driver;
        /// <summary>
        /// The Driver
        /// </summary>
        public string Driver
        {
            get => driver;
            set
            {
                if (string.Equals(driver, value, StringComparison.Ordinal))
                    return;
                driver = value;
                OnPropertyChanged(nameof(Driver));
            }
        }

        /// <summary>
        /// Backing field for the RoofMountedArrowBoard property.
        /// </summary>
        private bool roofMountedArrowBoard;
        /// <summary>
        /// The RoofMountedArrowBoard
        /// </summary>
        public bool RoofMountedArrowBoard
        {
            get => roofMountedArrowBoard;
            set
            {
                if (roofMountedArrowBoard == value)
                    return;
                roofMountedArrowBoard = value;
                OnPropertyChanged(nameof(RoofMountedArrowBoard));
            }
        }

        /// <summary>
        /// Backing field for the RoofMountedArrowBoardUsed property.
        /// </summary>
        private bool roofMountedArrowBoardUsed;
        /// <summary>
        /// The RoofMountedArrowBoardUsed
        /// </summary>
        public bool RoofMountedArrowBoardUsed
        {
            get => roofMountedArrowBoardUsed;
            set
            {
                if (roofMountedArrowBoardUsed == value)
                    return;
                roofMountedArrowBoardUsed = value;
                OnPropertyChanged(nameof(RoofMountedArrowBoardUsed));
            }
        }

        /// <summary>
        /// Backing field for the RoofMountedArrowBoardNotUsed property.
        /// </summary>
        private bool roofMountedArrowBoardNotUsed;
        /// <summary>
        /// The RoofMountedArrowBoardNotUsed
        /// </summary>
        public bool RoofMountedArrowBoardNotUsed
        {
            get => roofMountedArrowBoardNotUsed;
            set
            {
                if (roofMountedArrowBoardNotUsed == value)
                    return;
                roofMountedArrowBoardNotUsed = value;
                OnPropertyChanged(nameof(RoofMountedArrowBoardNotUsed));
            }
        }

        /// <summary>
        /// Backing field for the ValidRoofMountedArrowBoardUsedSelection property.
        /// </summary>
        private bool validRoofMountedArrowBoardUsedSelection;
        /// <summary>
        /// Is the RoofMountedArrowBoardUsed Value Valid.
        /// </summary>
        public bool ValidRoofMountedArrowBoardUsedSelection
        {
            get => validRoofMountedArrowBoardUsedSelection;
            set
            {
                if (validRoofMountedArrowBoardUsedSelection == value)
                    return;
                validRoofMountedArrowBoardUsedSelection = value;
                OnPropertyChanged(nameof(ValidRoofMountedArrowBoardUsedSelection));
            }
        }

        /// <summary>
        /// Gets or Sets the RowVersion
        /// </summary>
        public byte[] RowVersion { get; set; }

        #endregion

        #region Constructors and Initializers

        /// <summary>
        /// Initializes a new instance of the ShiftDocketVehicleViewModel class.
        /// </summary>
        public ShiftDocketVehicleViewModel()
        {
            // Both answer flags start false, meaning no answer yet. Validity starts true so no
            // error shows before Validate runs.
            RoofMountedArrowBoardUsed = false;
            RoofMountedArrowBoardNotUsed = false;
            ValidRoofMountedArrowBoardUsedSelection = true;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the View Model from the Model.
        /// </summary>
        public void Update(ShiftDocketVehicleModel model)
        {
            ShiftDocketVehicleId = model.ShiftDocketVehicleId;
            VehicleType = model.Type;
            Rego = model.Rego;
            Driver = model.Driver;
            RoofMountedArrowBoard = model.RoofMountedArrowBoard;

            // A null answer from the model leaves both flags as they were, so reusing an instance
            // can keep an earlier answer.
            if (model.RoofMountedArrowBoardUsed.HasValue)
            {
                RoofMountedArrowBoardUsed = model.RoofMountedArrowBoardUsed.GetValueOrDefault();
                // Inside this branch the value is always present, so NotUsed is true exactly when
                // the stored answer is false. Used and NotUsed are never both set from the model.
                RoofMountedArrowBoardNotUsed = model.RoofMountedArrowBoardUsed.GetValueOrDefault() == false && model.RoofMountedArrowBoardUsed.HasValue;
            }

            RowVersion = model.RowVersion;
        }

        /// <summary>
        /// Gets the ShiftDocketVehicleModel from the View Model.
        /// </summary>
        /// <returns>The ShiftDocketVehicleModel</returns>
        public ShiftDocketVehicleModel GetData()
        {
            // Only the id, the arrow board answer and RowVersion are copied back. Type, Rego and
            // Driver are not sent.
            ShiftDocketVehicleModel model = new ShiftDocketVehicleModel();

            model.ShiftDocketVehicleId = ShiftDocketVehicleId;
            // The answer is only sent for a vehicle with a roof-mounted arrow board and only when
            // one of the two flags is set. Otherwise RoofMountedArrowBoardUsed keeps the model's
            // default.
            if (RoofMountedArrowBoard)
            {
                if (RoofMountedArrowBoardUsed || RoofMountedArrowBoardNotUsed)
                {
                    // If both flags were true, Used wins and true is sent.
                    model.RoofMountedArrowBoardUsed = RoofMountedArrowBoardUsed;
                }
            }
            // RowVersion is passed back unchanged from the last Update, presumably as a
            // concurrency token. The shown code never sets it any other way.
            model.RowVersion = RowVersion;
            return model;
        }

        /// <summary>
        /// Validates the View Model
        /// </summary>
        public bool Validate(bool docketApproval)
        {
            bool valid = true;
            // An answer is only required when approving a docket and the vehicle has a
            // roof-mounted arrow board. In every other case the vehicle is valid.
            if (docketApproval && RoofMountedArrowBoard)
            {
                valid = RoofMountedArrowBoardUsed || RoofMountedArrowBoardNotUsed;
            }
            // The result is also stored so the view can show the selection error. A later Validate
            // call clears it once an answer is given.
            ValidRoofMountedArrowBoardUsedSelection = valid;
            return valid;
        }

        #endregion        
    }
}
