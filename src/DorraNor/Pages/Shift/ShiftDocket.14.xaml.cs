using DorraNor.Core.Data;
using DorraNor.CustomControl;
using DorraNor.Datastore;
using DorraNor.Datastore.PDFDatastore;
using DorraNor.DataStore.ShiftDatastore;
using DorraNor.Extensions;
using DorraNor.Services;
using Syncfusion.Maui.PdfViewer;
using DorraNor.DataStore.EmployeeDataStore;
using MvvmHelpers.Commands;
using Microsoft.Maui.Controls;
using Maui.Controls.Sample.Pages;

namespace DorraNor.Pages.Shift
{
    [QueryProperty(nameof(ShiftDocketId), "shiftDocketId")]
    [QueryProperty(nameof(IgnoreIncompleteChecklists), "iic")]
    public partial class ShiftDocket : ContentPage
    {
        /// <summary>
        /// Holds the pager the page uses to move through the docket's checklists one work location
        /// at a time.
        /// </summary>
        private ShiftChecklistLocationPager _shiftChecklistLocationPager;
    }
}
