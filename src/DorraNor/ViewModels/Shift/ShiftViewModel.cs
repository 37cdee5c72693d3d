using NodaTime;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RennoNia.Models.Core;
using RennoNia.Models.Shift;
using DorraNor.Extensions;

namespace DorraNor.ViewModels.Shift
{
    /// <summary>
    /// The ViewModel for the ShiftPage
    /// </summary>
    public class ShiftViewModel : ViewModelBase
    {
        #region Bindable Properties

        /// <summary>
        /// Backing field for the Shift property.
        /// </summary>
        private LinkedItem shift;
        /// <summary>
        /// A Shift.
        /// </summary>
        public LinkedItem Shift
        {
            get => shift;
            set
            {
                // Equals is used rather than == so a LinkedItem that overrides Equals counts as
                // unchanged and raises no notification. A null on either side is handled without a
                // call on the instance.
                if (Equals(shift, value))
                    return;
                shift = value;
                OnPropertyChanged(nameof(Shift));
            }
        }

        /// <summary>
        /// Backing field for the ShiftID property.
        /// </summary>
        private int shiftId;
        /// <summary>
        /// The Shift ID
        /// </summary>
        public int ShiftID
        {
            get => shiftId;
            set
            {
                if (shiftId != value)
                {
                    shiftId = value;
                    OnPropertyChanged(nameof(ShiftID));
                }
            }
        }

        /// <summary>
        /// Backing field for the DepotId property.
        /// </summary>
        private byte? depotId;
        /// <summary>
        /// The Depot ID.
        /// </summary>
        public byte? DepotId
        {
            get => depotId;
            set
            {
                if (depotId == value)
                    return;
                depotId = value;
                OnPropertyChanged(nameof(DepotId));
            }
        }

        /// <summary>
        /// Backing field for the DepotName property.
        /// </summary>
        private string depotName;
        /// <summary>
        /// The Name of the Depot.
        /// </summary>
        public string DepotName
        {
            get => depotName;
            set
            {
                // An ordinal comparison means any change in case or culture-specific form counts
                // as a new value and raises a notification.
                if (string.Equals(depotName, value, StringComparison.Ordinal))
                    return;
                depotName = value;
                OnPropertyChanged(nameof(DepotName));
            }
        }

        /// <summary>
        /// Backing field for the ClientName property.
        /// </summary>
        private string clientName;
        /// <summary>
        /// The Client Name.
        /// </summary>
        public string ClientName
        {
            get => clientName;
            set
            {
                if (string.Equals(clientName, value, StringComparison.Ordinal))
                    return;
                clientName = value;
                OnPropertyChanged(nameof(ClientName));
            }
        }

        /// <summary>
        /// Backing field for the JobTitle property
        /// </summary>
        private string jobTitle;
        /// <summary>
        /// The Job Title.
        /// </summary>
        public string JobTitle
        {
            get => jobTitle;
            set
            {
                if (string.Equals(jobTitle, value, StringComparison.Ordinal))
                    return;
                jobTitle = value;
                OnPropertyChanged(nameof(JobTitle));
            }
        }

        /// <summary>
        /// Backing field for the Location property.
        /// </summary>
        private string location;
        /// <summary>
        /// The Location of the Shift.
        /// </summary>
        public string Location
        {
            get => location;
            set
            {
                if (string.Equals(location, value, StringComparison.Ordinal))
                    return;
                location = value;
                OnPropertyChanged(nameof(Location));
            }
        }

        /// <summary>
        /// Backing field for the Latitude property.
        /// </summary>
        private decimal? latitude;
        /// <summary>
        /// The Latitude for the Map.
        /// </summary>
        public decimal? Latitude
        {
            get => latitude;
            set
            {
                if (latitude == value)
                    return;
                latitude = value;
                OnPropertyChanged(nameof(Latitude));
            }
        }

        /// <summary>
        /// Backing field for the Longitude property.
        /// </summary>
        private decimal? longitude;
        /// <summary>
        /// The longitude for the Map.
        /// </summary>
        public decimal? Longitude
        {
            get => longitude;
            set
            {
                if (longitude == value)
                    return;
                longitude = value;
                OnPropertyChanged(nameof(Longitude));
            }
        }

        /// <summary>
        /// Backing field for the LatLngText property.
        /// </summary>
        private string latLngText;
        /// <summary>
        /// The Latitude Longitude as a string.
        /// </summary>
        public string LatLngText
        {
            get => latLngText;
            set
            {
                if (string.Equals(latLngText, value, StringComparison.Ordinal))
                    return;
                latLngText = value;
                OnPropertyChanged(nameof(LatLngText));
            }
        }

        /// <summary>
        /// Backing field for the HasMapAddress property.
        /// </summary>
        private bool hasMapAddress;
        /// <summary>
        /// Does it have location information.
        /// </summary>
        public bool HasMapAddress
        {
            get => hasMapAddress;
            set
            {
                if (hasMapAddress == value)
                    return;
                hasMapAddress = value;
                OnPropertyChanged(nameof(HasMapAddress));
            }
        }

        /// <summary>
        /// Backing field for the ShiftDate property.
        /// </summary>
        private DateTime? shiftDate;
        /// <summary>
        /// The Date of the Shift.
        /// </summary>
        public DateTime? ShiftDate
        {
            get => shiftDate;
            set
            {
                if (shiftDate == value)
                    return;
                shiftDate = value;
                // ShiftDateAndType has no backing field and is derived from ShiftDate, so it must
                // be announced here or bound views keep the old combined text.
                OnPropertyChanged(nameof(ShiftDateAndType));
                OnPropertyChanged(nameof(ShiftDate));
            }
        }

        /// <summary>
        /// Backing field for the ShiftType property.
        /// </summary>
        private string shiftType;
        /// <summary>
        /// The Shift Type.
        /// </summary>
        public string ShiftType
        {
            get => shiftType;
            set
            {
                if (string.Equals(shiftType, value, StringComparison.Ordinal))
                    return;
                shiftType = value;
                // ShiftDateAndType also reads ShiftType, so it is raised alongside ShiftType just
                // as it is for ShiftDate.
                OnPropertyChanged(nameof(ShiftDateAndType));
                OnPropertyChanged(nameof(ShiftType));
            }
        }

        /// <summary>
        /// Backing field for the SiteContactName property.
        /// </summary>
        private string siteContactName;
        /// <summary>
        /// The Name of the Site Contact.
        /// </summary>
        public string SiteContactName
        {
            get => siteContactName;
            set
            {
                if (string.Equals(siteContactName, value, StringComparison.Ordinal))
                    return;
                siteContactName = value;
                OnPropertyChanged(nameof(SiteContactName));
            }
        }

        /// <summary>
        /// Backing field for the SiteContactMobile property.
        /// </summary>
        private string siteContactMobile;
        /// <summary>
        /// The Mobile of the ShiftContact.
        /// </summary>
        public string SiteContactMobile
        {
            get => siteContactMobile;
            set
            {
                if (string.Equals(siteContactMobile, value, StringComparison.Ordinal))
                    return;
                siteContactMobile = value;
                OnPropertyChanged(nameof(SiteContactMobile));
            }
        }

        /// <summary>
        /// Backing field for the ShiftComments
        /// </summary>
        private string shiftComments;
        /// <summary>
        /// The Comments for the Shift.
        /// </summary>
        public string ShiftComments
        {
            get => shiftComments;
            set
            {
                if (string.Equals(shiftComments, value, StringComparison.Ordinal))
                    return;
                shiftComments = value;
                OnPropertyChanged(nameof(ShiftComments));
            }
        }

        /// <summary>
        /// Gets the Date and Type combined.
        /// </summary>
        public string ShiftDateAndType => ShiftDate.GetDisplayDateFromDate() + " - " + ShiftType;

        /// <summary>
        /// Backing field for the ClosureStartDateTime property.
        /// </summary>
        private string closureStartDateTime;
        /// <summary>
        /// The ClosureStartDateTime
        /// </summary>
        public string ClosureStartDateTime
        {
            get => closureStartDateTime;
            set
            {
                if (string.Equals(closureStartDateTime, value, StringComparison.Ordinal))
                    return;
                closureStartDateTime = value;
                OnPropertyChanged(nameof(ClosureStartDateTime));
            }
        }

        /// <summary>
        /// Backing field for the ClosureFinishDateTime property.
        /// </summary>
        private string closureFinishDateTime;
        /// <summary>
        /// The ClosureFinishDateTime
        /// </summary>
        public string ClosureFinishDateTime
        {
            get => closureFinishDateTime;
            set
            {
                if (string.Equals(closureFinishDateTime, value, StringComparison.Ordinal))
                    return;
                closureFinishDateTime = value;
                OnPropertyChanged(nameof(ClosureFinishDateTime));
            }
        }

        /// <summary>
        /// Backing field for the MOANumber property.
        /// </summary>
        private string moaNumber;
        /// <summary>
        /// The MOANumber
        /// </summary>
        public string MOANumber
        {
            get => moaNumber;
            set
            {
                if (string.Equals(moaNumber, value, StringComparison.Ordinal))
                    return;
                moaNumber = value;
                OnPropertyChanged(nameof(MOANumber));
            }
        }

        #endregion

        #region Constructors, Initializers and Destructors

        /// <summary>
        /// Initializes a new instance of the ShiftViewModel class.
        /// </summary>
        public ShiftViewModel()
        {
            // Initialize is empty, so construction leaves every property at its default and raises
            // no notifications.
            Initialize();
        }
        /// <summary>
        /// Initializes the View Model
        /// </summary>
        private void Initialize()
        {

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the View Model from the Model.
        /// </summary>
        public void Update(ShiftModel model)
        {
            // Each property is assigned through its setter, so only values that differ from the
            // current state raise PropertyChanged. Calling Update again with the same model
            // notifies nothing.
            Shift = model.Shift;
            ShiftID = model.ShiftID;
            DepotId = model.DepotID;
            DepotName = model.DepotName;

            ClientName = model.ClientName;
            JobTitle = model.JobTitle;
            Location = model.Location;
            // ShiftDate and ShiftType each raise ShiftDateAndType, so a model that changes both
            // makes the combined text notify twice.
            ShiftDate = model.ShiftDate;
            ShiftType = model.ShiftType;

            ClosureStartDateTime = model.ClosureStartDateTime;
            ClosureFinishDateTime = model.ClosureFinishDateTime;
            MOANumber = model.MOANumber;

            SiteContactName = model.SiteContactName;
            SiteContactMobile = model.SiteContactMobile;
            ShiftComments = model.ShiftComments;

            Latitude = model.Latitude;
            Longitude = model.Longitude;

            // The map needs both coordinates. A model with only one of them counts as having no
            // map address.
            HasMapAddress = model.Latitude.HasValue && model.Longitude.HasValue;

            // LatLngText is only written when both coordinates exist. If a later model lacks them,
            // the previous text is kept while HasMapAddress turns false.
            if (HasMapAddress)
            {
                // The decimals are formatted with the current culture, so for example latitude
                // -33.8688 and longitude 151.2093 give "-33.8688, 151.2093", but a comma-decimal
                // culture gives "-33,8688, 151,2093".
                LatLngText = $"{model.Latitude.Value}, {model.Longitude.Value}";
            }
        }

        #endregion
    }
}
