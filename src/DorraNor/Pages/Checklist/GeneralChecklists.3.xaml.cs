using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Alerts;
using DorraNor.Models.Data;
using DorraNor.Models.Users;
using DorraNor.Settings;
using Syncfusion.Maui.PdfViewer;
using SkiaSharp;
using Microsoft.Maui.Storage;
using DorraNor.Utils;
using DorraNor.Views;
using RennoNia.Models;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Graphics.Platform;
using DorraNor.ViewModels.Checklist;
using static Android.Graphics.ColorSpace;

namespace DorraNor.Pages.Checklist;

public partial class GeneralChecklists : ContentPage
{
    /// <summary>
    /// The view model arrives through the constructor, so this page must be resolved from the
    /// dependency container rather than created with a parameterless constructor.
    /// </summary>
    public GeneralChecklists(GeneralChecklistViewModel checklistViewModel)
    {
        InitializeComponent();
        // Set after InitializeComponent so that bindings declared in XAML exist before the context
        // they resolve against is assigned.
        this.BindingContext = checklistViewModel;

    }
}
