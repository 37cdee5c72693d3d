/*
 * Declares a private data holder nested in the page, with an image data URI, an optional integer
 * id and a type string.
 */
using CommunityToolkit.Maui.Core;
using Newtonsoft.Json;
using NodaTime;
using Syncfusion.Licensing;
using Syncfusion.Maui.PdfViewer;
using System.Net.Http.Headers;
using DorraNor.ViewModels;

namespace DorraNor.Pages.Shift;

public partial class ShiftDocketApproval : ContentPage {

    private sealed class SignatureEntry {
        public string ImageDataUri { get; set; }
        /// <summary>
        /// Nullable, so the id may stay unset.
        /// </summary>
        public int? SoughtId { get; set; }
        public string SignatureType { get; set; }
    }
}
