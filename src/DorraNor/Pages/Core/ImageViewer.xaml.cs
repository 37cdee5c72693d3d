/*
 * Shows one image from a web address or a local file, with the shell bar hidden; LoadImage clears
 * any earlier error, picks the source type and shows a message if that throws, and the close
 * button navigates back.
 */
using System;
using CommunityToolkit.Maui.Core.Handlers;
using Microsoft.Maui.Controls.Shapes;
using RennoNia.Models.Extensions;
using DorraNor.Services;

namespace DorraNor.Pages.Core;

public partial class ImageViewer : ContentPage
{
    public ImageViewer()
    {
        InitializeComponent();

        Shell.SetNavBarIsVisible(this, false);
    }

    public void LoadImage(string filePath)
    {
        // Clears the message from an earlier failed load before trying the new path.
        lblMessage.Text = string.Empty;
        lblMessage.IsVisible = false;

        try
        {
            // A malformed address makes the Uri constructor throw, which the catch below turns
            // into a visible message.
            if (filePath.IsExternalUrl())
                img.Source = ImageSource.FromUri(new Uri(filePath));
            else
                img.Source = ImageSource.FromFile(filePath);
        }
        catch (Exception ex)
        {
            lblMessage.Text = $"Failed to load image. {ex.Message}";
            lblMessage.IsVisible = true;
        }
    }

    private async void btnClose_Clicked(object sender, EventArgs e)
    {
        // ".." navigates one level back from this page.
        await NavigationService.NavigateTo("..");
    }
}
