/*
 * Checklist answer footer view that, on an image-preview tap, sends the tapped answer through the
 * default weak-reference messenger for subscribers elsewhere to handle.
 */
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Linq;
using DorraNor.ViewModels.Checklist;
using DorraNorCore.Messages;

namespace DorraNor.Controls;

public partial class ChecklistAnswerFooter : ContentView
{
    public ChecklistAnswerFooter()
    {
        InitializeComponent();
    }

    private void ImagePreview_Tapped(object sender, EventArgs e)
    {
        // Sends nothing unless the tap parameter is an answer with at least one photo; the null
        // check runs first so that Any is never called on a null photo list.
        if (((TappedEventArgs)e).Parameter is ChecklistAnswerViewModel answer && answer.AnswerPhotos != null && answer.AnswerPhotos.Any())
        {
            WeakReferenceMessenger.Default.Send(new OnChecklistAnswerPhotoViewerClicked(answer));
        }
    }
}
