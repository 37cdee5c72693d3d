/*
 * Provides the shared base for the app's view models: property-change notification,
 * busy/refresh/load flags, a user-facing message and a list of validators that Validate runs
 * together. It also bundles device services that several screens need: reading the current
 * location and turning it into an address, opening documents in the in-app image or PDF viewers or
 * with the platform launcher, and saving a file through the system file saver. Failures in these
 * helpers are reported through Message, alerts or result flags rather than thrown. Derived view
 * models add their own properties, using SetProperty or one of the three interchangeable notify
 * methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Storage;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using RennoNia.Models;
using RennoNia.Models.Extensions;
using DorraNor.Extensions;
using DorraNor.Models;
using DorraNor.Pages.Core;
using DorraNor.Services;
using DorraNor.Validations;
using Location = Microsoft.Maui.Devices.Sensors.Location;

namespace DorraNor.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        #region Private Members  

        /// <summary>
        /// Backing fields for the notifying properties below; each is only changed through its
        /// property so that PropertyChanged fires.
        /// </summary>
        private bool _busy;
        private bool _refreshing;
        private bool _loaded;
        private string _message;
        private List<IValidate> _validatables;
        #endregion
        #region Properties

        public bool Busy
        {
            get => _busy;
            set
            {
                // Guarding on change means setting the same value again raises no PropertyChanged,
                // so bindings are not refreshed needlessly.
                if (_busy != value)
                {
                    _busy = value;
                    OnPropertyChanged();
                }
            }
        }


        public bool Refreshing
        {
            get => _refreshing;
            set
            {
                if (_refreshing != value)
                {
                    _refreshing = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool Loaded
        {
            get => _loaded;
            set
            {
                if (_loaded != value)
                {
                    _loaded = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification; the constructor sets it to true and
        /// OpenDocument, OpenDocumentInApp clear it after showing or launching a document.
        /// </summary>
        public bool LoadOnAppearing { get; set; }

        public string Message
        {
            get => _message;
            set
            {
                // Ordinal comparison treats two nulls as equal, so clearing an already null
                // message raises nothing, while null versus empty string does raise.
                if (string.Equals(_message, value, StringComparison.Ordinal)) return;
                _message = value;
                OnPropertyChanged();
            }
        }

        public string DisplayDateFormat => DateExtensions.GetDisplayDateFormat();

        public string DisplayTimeFormat => DateExtensions.GetDisplayTimeFormat();

        /// <summary>
        /// Read fresh from the connectivity service on every access and never raises
        /// PropertyChanged, so bindings to it will not update by themselves.
        /// </summary>
        public bool IsConnected => Connectivity.Current.NetworkAccess == NetworkAccess.Internet;

        public List<IValidate> Validatables
        {
            get => _validatables;
            set
            {
                // Lists are compared by reference here, so assigning a new list with the same
                // items still raises PropertyChanged.
                if (Equals(_validatables, value)) return;
                _validatables = value;
                OnPropertyChanged();
            }
        }

        #endregion
        #region Constructor  

        public ViewModelBase()
        {
            LoadOnAppearing = true;
            // Starting with an empty list lets Validate loop over it without a null check on a
            // fresh instance.
            Validatables = new List<IValidate>();
        }
        #endregion

        #region Public Event Methods

        /// <summary>
        /// Joins all messages into one string separated by new lines and shows it through the
        /// single-message overload.
        /// </summary>
        public void SetMessage(List<string> messages, bool error)
        {
            var message = RennoNia.Models.Extensions.StringExtensions.Concat(Environment.NewLine, true, messages.ToArray());
            SetMessage(message, true);
        }
        public void SetMessage(string message, bool isError)
        {
            Message = message;
        }

        /// <summary>
        /// Never lets an exception escape: the returned item carries either coordinates (and an
        /// address when one is found) with LocationAvailable set, or an error message with flags
        /// for a disabled location feature or denied permission.
        /// </summary>
        public async Task<GeoLocationItem> GetCurrentLocation()
        {
            var returnValue = new GeoLocationItem();
            try
            {
                // Medium accuracy with a one-second timeout keeps the call short at the cost of
                // precision.
                var request = new GeolocationRequest
                {
                    DesiredAccuracy = GeolocationAccuracy.Medium,
                    Timeout = TimeSpan.FromSeconds(1)
                };
                var location = await Geolocation.GetLocationAsync(request);
                // A null location leaves LocationAvailable false and ErrorMessage unset, which
                // callers must treat as "no fix" rather than an error.
                if (location != null)
                {
                    returnValue.Latitude = Convert.ToDecimal(location.Latitude);
                    returnValue.Longitude = Convert.ToDecimal(location.Longitude);

                    // Only the first placemark from reverse geocoding is used; a null result or
                    // empty list leaves Address unset.
                    var placemark = (await Geocoding.GetPlacemarksAsync(location.Latitude, location.Longitude))?.FirstOrDefault();

                    if (placemark != null)
                    {
                        var addressLine1 = RennoNia.Models.Extensions.StringExtensions.Concat(true, new[] { placemark.SubThoroughfare, placemark.Thoroughfare });
                        var addressLine2 = RennoNia.Models.Extensions.StringExtensions.Concat(true, new[] { placemark.Locality, placemark.AdminArea });
                        // The address is built from a street line, a locality/region line and the
                        // country, joined with ", ".
                        returnValue.Address = RennoNia.Models.Extensions.StringExtensions.Concat(", ", true, new[] { addressLine1, addressLine2, placemark.CountryName });
                    }

                    // Set even when no placemark was found, so a location can be available with no
                    // address.
                    returnValue.LocationAvailable = true;
                }
            }
            catch (FeatureNotEnabledException ex)
            {
                // Handle not enabled on device exception
                returnValue.LocationFeatureDisabled = true;
                returnValue.ErrorMessage = ex.Message;
            }
            catch (PermissionException ex)
            {
                // Handle permission exception
                returnValue.PermissionDenied = true;
                returnValue.ErrorMessage = ex.Message;
            }
            catch (Exception ex)
            {
                // Unable to get location
                returnValue.ErrorMessage = ex.Message;
            }

            return returnValue;
        }

        #endregion

        #region Public Virtual Methods

        public virtual void ClearMessage()
        {
            Message = string.Empty;
        }

        public virtual bool Validate()
        {
            ClearMessage();
            var valid = true;

            // Every validator runs, with no early exit, so each can show its own error; for three
            // validators where the second fails, all three run and the result is false.
            foreach (var validatable in Validatables)
            {
                if (!validatable.Validate())
                    valid = false;
            }

            return valid;
        }

        public virtual void Dispose()
        {
        }

        public virtual void OnLoad()
        {
        }

        public virtual void OnUnload()
        {
        }

        #endregion

        #region Public Async Task

        /// <summary>
        /// Routes by extension: images open in the in-app image viewer, PDFs in the PDF viewer,
        /// other local files in the platform launcher, and anything else sets an error message.
        /// </summary>
        public async Task OpenDocument(string filepath)
        {
            if (!string.IsNullOrEmpty(filepath))
            {
                var fileExists = File.Exists(filepath);
                var externalFile = filepath.IsExternalUrl();
                var extension = Path.GetExtension(filepath);
                // Images are accepted from a local file or an external URL; the viewer page is
                // pushed first and the image loaded into it afterwards.
                if (extension.IsImageExtension() && (fileExists || externalFile))
                {
                    Busy = true;
                    var imageViewer = new ImageViewer();
                    await NavigationService.PushAsync(imageViewer);
                    imageViewer.LoadImage(filepath);
                    LoadOnAppearing = false;
                    Busy = false;
                    return;
                }
                // PDFs, unlike images, must exist locally.
                if (extension.IsPDFExtension() && fileExists)
                {
                    Busy = true;
                    var pdfViewer = new PDFViewer();
                    await NavigationService.PushAsync(pdfViewer);
                    pdfViewer.LoadPDF(filepath);
                    LoadOnAppearing = false;
                    Busy = false;
                    return;
                }
                // Any remaining local file is handed to the operating system, which picks an app
                // for it; a launch failure is shown through Message.
                if (fileExists)
                {
                    try
                    {
                        await Launcher.OpenAsync(new OpenFileRequest
                        {
                            File = new ReadOnlyFile(filepath)
                        });
                        LoadOnAppearing = false;
                        return;
                    }
                    catch (Exception ex)
                    {
                        SetMessage("Failed to open document." + Environment.NewLine + ex.Message, true);
                        return;
                    }
                }
            }
            // Reached for an empty path, a missing local file, or an external URL that is not an
            // image.
            SetMessage("Invalid file. File does not exist", true);
        }
        /// <summary>
        /// Skips the in-app viewers and always uses the platform launcher, and only for files that
        /// exist locally.
        /// </summary>
        public async Task OpenDocumentInApp(string filepath)
        {
            if (!string.IsNullOrEmpty(filepath) && File.Exists(filepath))
            {
                try
                {
                    await Launcher.OpenAsync(new OpenFileRequest
                    {
                        File = new ReadOnlyFile(filepath)
                    });
                    LoadOnAppearing = false;
                    return;
                }
                catch (Exception ex)
                {
                    SetMessage("Failed to open document." + Environment.NewLine + ex.Message, true);
                    return;
                }
            }
            SetMessage("Invalid file. File does not exist", true);
        }

        public async Task SaveFile(string filepath)
        {
            //Check if the platform is iOS below version 14
            if (DeviceInfo.Current.Platform == DevicePlatform.iOS && DeviceInfo.Current.Version.Major < 14)
            {
                await AlertService.Alert("Unsupported", "This feature requires iOS 14.0 or later.", "OK");
                return;
            }
            // An empty path or missing file falls through to the "does not exist" alert at the
            // end.
            if (!string.IsNullOrEmpty(filepath) && File.Exists(filepath))
            {
                try
                {
                    var fileName = Path.GetFileName(filepath);
                    // The using declaration keeps the stream open until SaveAsync has finished and
                    // disposes it when the try block exits.
                    using var fileStream = File.OpenRead(filepath);
                    var result = await FileSaver.Default.SaveAsync(fileName, fileStream);

                    if (result.IsSuccessful)
                    {
                        await AlertService.ShowToast("The file saved successfully.");
                        return;
                    }
                    var failedMsg = "Failed to save file.";
                    // A cancelled save reports as a failure with "Operation Cancelled." appended
                    // instead of a distinct message.
                    if (result.Exception != null && result.Exception is TaskCanceledException)
                    {
                        failedMsg += " Operation Cancelled.";
                    }
                    await AlertService.Alert("Error", failedMsg, "OK");
                    return;
                }
                catch (Exception ex)
                {
                    await AlertService.Alert("Error", "Failed to save document." + Environment.NewLine + ex.Message, "OK");
                    return;
                }
            }
            await AlertService.Alert("Error", "Invalid file. File does not exist", "OK");
        }
        #endregion

        #region Public Methods
        public string GetFormattedWarning(string warning)
        {
            return GetFormattedWarning(new List<string> { warning });
        }

        /// <summary>
        /// Puts a fixed marker before each non-empty warning and separates them with new lines; for
        /// ["a", "", "b"] the result is marker+" a", a new line, then marker+" b", and a null or
        /// empty list gives an empty string.
        /// </summary>
        public string GetFormattedWarning(List<string> warnings)
        {
            var warningText = string.Empty;
            if (warnings != null && warnings.Any())
            {
                foreach (var warning in warnings)
                {
                    if (!string.IsNullOrEmpty(warning))
                    {
                        if (string.IsNullOrEmpty(warningText))
                            warningText = "\uDB80\uDC26 " + warning;
                        else
                            warningText = $"{warningText}{Environment.NewLine}\uDB80\uDC26 {warning}";
                    }
                }
            }
            return warningText;
        }

        /// <summary>
        /// For an unauthorized API error it navigates to login without setting Message; any other
        /// error is shown in Message; a null exception shows a generic retry message. The text is
        /// returned in every case for the caller's own use.
        /// </summary>
        public string HandleAPIError(APIException ex)
        {
            if (ex != null)
            {
                if (ex.UnAuthorizedAccess)
                {
                    NavigationService.Login();
                }
                else
                {
                    SetMessage(ex.Message, true);
                }
                return ex.Message;
            }
            var message = "An error occurred while processing your request, please try again.";
            SetMessage(message, true);
            return message;
        }
        #endregion

        #region INotifyPropertyChanged Implementation  
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this without
        /// arguments.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The name the docket view model raises PropertyChanged by.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "") => OnPropertyChanged(propertyName);

        /// <summary>
        /// The name the account view models raise PropertyChanged by.
        /// </summary>
        protected void UpdateProperty([CallerMemberName] string propertyName = "") => OnPropertyChanged(propertyName);

        /// <summary>
        /// Stores the value and raises PropertyChanged only when it differs from the current one.
        /// </summary>
        protected void SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value)) return;
            backingStore = value;
            OnPropertyChanged(propertyName);
        }
        #endregion
    }
}
