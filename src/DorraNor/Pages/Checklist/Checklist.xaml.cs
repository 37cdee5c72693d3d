/*
 * Backs the checklist entry page, which lets a user fill in answers, draw over an answer's image,
 * capture a signature, view and delete answer photos, and switch, add or delete sections. Query
 * values arrive as text, and on first appearance they are passed to the view model, which then
 * loads. Tapping an answer image loads its picture into a bitmap. Touches build one SkiaSharp path
 * per finger, and each paint redraws the bitmap and the paths and keeps a snapshot that the update
 * button encodes and uploads. The drawing, signature and photo handlers all act on selectedAnswer,
 * which is set by whichever of them opened last. Messenger subscriptions and native Skia objects
 * are released whenever the page disappears.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Core.Views;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using RennoNia.Models.Checklist;
using RennoNia.Models.Core;
using RennoNia.Models.Extensions;
using DorraNor.Models;
using DorraNor.Services;
using DorraNor.ViewModels.Checklist;
using DorraNorCore.Messages;

namespace DorraNor.Pages.Checklist
{
    [QueryProperty(nameof(ChecklistId), "checklistId")]
    [QueryProperty(nameof(SupervisorTeamLeaderEdit), "supervisorTeamLeaderEdit")]
    public partial class Checklist : ContentPage
    {
        private string _checklistId;
        /// <summary>
        /// Raw query text; OnAppearing turns it into the view model's id with Convert.ToInt32,
        /// which gives 0 for null and throws FormatException for non-numeric text.
        /// </summary>
        public string ChecklistId
        {
            get => _checklistId;
            set
            {
                if (string.Equals(_checklistId, value, StringComparison.Ordinal))
                    return; // no change, no notify

                _checklistId = value;
                OnPropertyChanged(nameof(ChecklistId));
            }
        }

        private string _supervisorTeamLeaderEdit;
        /// <summary>
        /// Raw query text; null or empty means false, "true" or "false" in any case parse, and any
        /// other text makes Convert.ToBoolean throw FormatException.
        /// </summary>
        public string SupervisorTeamLeaderEdit
        {
            get => _supervisorTeamLeaderEdit;
            set
            {
                if (string.Equals(_supervisorTeamLeaderEdit, value, StringComparison.Ordinal))
                    return; // no change, no notify

                _supervisorTeamLeaderEdit = value;
                OnPropertyChanged(nameof(SupervisorTeamLeaderEdit));
            }
        }

        // Tracks completed drawing paths
        private List<SKDrawingPathData> completedDrawingPaths = new List<SKDrawingPathData>();
        // Tracks temporary drawing paths by touch ID
        private Dictionary<long, SKDrawingPathData> temporaryDrawingPaths = new Dictionary<long, SKDrawingPathData>();

        /// <summary>
        /// Created once in the constructor and used as the page's BindingContext, so the XAML
        /// bindings and these handlers share the same state.
        /// </summary>
        private readonly ChecklistEntryViewModel checklistEntryViewModel;
        /// <summary>
        /// The answer that the open drawing, signature or photo overlay works on; drawing and
        /// signature code dereferences it without a null check.
        /// </summary>
        private ChecklistAnswerViewModel selectedAnswer;
        /// <summary>
        /// Decoded background image for the canvas; DisposeDrawing disposes it and sets it to null,
        /// and the paint handler then skips it.
        /// </summary>
        private SKBitmap drawingBitmapImage;
        /// <summary>
        /// Snapshot of the most recent paint; each paint replaces it, and the update button encodes
        /// it.
        /// </summary>
        private SKImage skImage;

        /// <summary>
        /// The view model is created after the templates are set up and then becomes the binding
        /// context.
        /// </summary>
        public Checklist()
        {
            InitializeComponent();
            SetCodeBuiltAnswerTemplates();

            checklistEntryViewModel = new();
            BindingContext = checklistEntryViewModel;
            Shell.SetNavBarIsVisible(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // OnAppearing runs again each time the page is shown, so the id and flag are applied
            // and OnLoad is called only while the view model reports it has not loaded.
            if (!checklistEntryViewModel.Loaded)
            {
                checklistEntryViewModel.ChecklistId = Convert.ToInt32(ChecklistId);
                checklistEntryViewModel.SupervisorTeamLeaderEdit =
                    !string.IsNullOrEmpty(SupervisorTeamLeaderEdit) &&
                    Convert.ToBoolean(SupervisorTeamLeaderEdit);

                checklistEntryViewModel.OnLoad();
            }

            // Paired with DisposeSubscription in OnDisappearing, so each appearance registers this
            // page once; WeakReferenceMessenger throws if the same recipient registers twice for
            // one message type.
            RegisterSubscription();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            DisposeSubscription();
            // Frees the native bitmap, paths and snapshot whenever the page leaves the screen.
            DisposeDrawing();
        }

        private void RegisterSubscription()
        {
            // Makes the clicked answer current, so the delete button works on that answer, and
            // shows only its photos.
            WeakReferenceMessenger.Default.Register<OnChecklistAnswerPhotoViewerClicked>(this, (r, m) =>
            {
                selectedAnswer = m.Value;
                checklistEntryViewModel.CurrentChecklistPhotos.ReplaceRange(m.Value.AnswerPhotos);
                checklistEntryViewModel.ShowChecklistPhotos = true;
            });

            // A saved checklist takes the user back one level.
            WeakReferenceMessenger.Default.Register<OnChecklistSavedMessage>(this, async (r, m) =>
            {
                await NavigationService.NavigateTo("..");
            });
        }

        private void DisposeSubscription()
        {
            WeakReferenceMessenger.Default.Unregister<OnChecklistAnswerPhotoViewerClicked>(this);
            WeakReferenceMessenger.Default.Unregister<OnChecklistSavedMessage>(this);
        }

        /// <summary>
        /// Clears any earlier bitmap, strokes and snapshot before loading, so one answer's drawing
        /// never shows on another answer's canvas.
        /// </summary>
        private async void imgDrawingImage_Tapped(object sender, EventArgs e)
        {
            checklistEntryViewModel.ShowDrawingArea = true;
            checklistEntryViewModel.Busy = true;
            DisposeDrawing();

            var ev = e as TappedEventArgs;
            // The tapped element has to pass a ChecklistAnswerViewModel as its parameter, because
            // later lines read selectedAnswer without a null check.
            selectedAnswer = ev.Parameter as ChecklistAnswerViewModel;

            if (checklistEntryViewModel.SKColors.Any())
            {
                bool SelectedItemSet = false;

                //if the checklistAnswer.DrawingColor has a value then we need to find, and select, the corresponding SKColor in the list to the checklist item answer value.
                //the DrawingColor will contain a hex value of the color that was used. We need to find, and select, the corresponding SKColor in the list to the checklist item answer value.
                if (!string.IsNullOrEmpty(selectedAnswer.DrawingColor) && SKColor.TryParse(selectedAnswer.DrawingColor, out SKColor targetColor))
                {
                    // The stored text is normalised before lookup: for example "#FF0000" parses to
                    // red, and SKColor.ToString gives "#ffff0000". The == comparison is exact and
                    // case-sensitive, so list values match only when they use that form.
                    var hexCode = targetColor.ToString();
                    var skColor = checklistEntryViewModel.SKColors.FirstOrDefault(c => c.Value == hexCode);

                    if (skColor != null)
                    {
                        checklistEntryViewModel.SelectedSKColor = skColor;
                        SelectedItemSet = true;
                    }
                }

                //if there was no selected SKColor, then we need to select the first item in the list.
                if (!SelectedItemSet)
                {
                    // Reached only when the list is non-empty, so index 0 exists.
                    checklistEntryViewModel.SelectedSKColor = checklistEntryViewModel.SKColors[0];
                }
            }

            // Passing false shows the user's saved drawing when there is one, and the question
            // image otherwise.
            await LoadCanvas(clearCanvas: false);
            checklistEntryViewModel.Busy = false;
        }

        private void canvasView_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            // Nothing is drawn until an answer is selected, and no snapshot is taken before then.
            if (selectedAnswer != null)
            {
                SKSurface surface = e.Surface;
                SKImageInfo info = e.Info;
                SKCanvas canvas = surface.Canvas;

                canvas.Clear(SKColors.White);

                // Draw the stored bitmap onto the canvasView
                if (drawingBitmapImage != null)
                {
                    // Calculate the aspect ratio of the bitmap and the canvas
                    float canvasWidth = info.Width;
                    float canvasHeight = info.Height;
                    float bitmapWidth = drawingBitmapImage.Width;
                    float bitmapHeight = drawingBitmapImage.Height;

                    // Aspect-fit scaling with centring. For example, a 1000x500 canvas and an
                    // 800x800 bitmap give scale = min(1.25, 0.625) = 0.625, so the image is drawn
                    // at 500x500 with x = 250 and y = 0, leaving white bands left and right.
                    float scale = Math.Min(canvasWidth / bitmapWidth, canvasHeight / bitmapHeight);
                    float x = (canvasWidth - scale * bitmapWidth) / 2;
                    float y = (canvasHeight - scale * bitmapHeight) / 2;

                    SKRect destRect = new SKRect(x, y, x + scale * bitmapWidth, y + scale * bitmapHeight);
                    canvas.DrawBitmap(drawingBitmapImage, destRect);
                }

                // One paint is reused for every stroke, only its color changes, and it is disposed
                // at the end of the paint.
                SKPaint linePaint = new()
                {
                    IsAntialias = true,
                    Style = SKPaintStyle.Stroke,
                    StrokeWidth = 5
                };

                //draw temporary paths
                foreach (var path in temporaryDrawingPaths)
                {
                    linePaint.Color = path.Value.Color;
                    canvas.DrawPath(path.Value.Path, linePaint);
                }

                //draw completed paths
                foreach (SKDrawingPathData completedPath in completedDrawingPaths)
                {
                    linePaint.Color = completedPath.Color;
                    canvas.DrawPath(completedPath.Path, linePaint);
                }

                //Dispose the existing image snapshot if there is one.
                DisposeSKImageSnapshot();
                skImage = e.Surface.Snapshot();

                linePaint.Dispose();
            }
        }

        /// <summary>
        /// Each finger is tracked by its touch id, so several strokes can be drawn at once.
        /// </summary>
        private void canvasView_Touch(object sender, SKTouchEventArgs e)
        {
            switch (e.ActionType)
            {
                case SKTouchAction.Pressed:

                    // Guards Dictionary.Add, which would throw if a second Pressed arrived for an
                    // id already being drawn.
                    if (!temporaryDrawingPaths.ContainsKey(e.Id))
                    {
                        SKPath path = new SKPath();
                        path.MoveTo(e.Location);
                        // The color is chosen when the stroke starts, so changing the selected
                        // color affects only later strokes.
                        temporaryDrawingPaths.Add(e.Id, new SKDrawingPathData { Path = path, Color = GetDrawingColor() });
                    }
                    break;

                case SKTouchAction.Moved:

                    // Moves with no contact, such as a hovering pointer, add no points.
                    if (e.InContact)
                    {
                        if (temporaryDrawingPaths.ContainsKey(e.Id))
                        {
                            temporaryDrawingPaths[e.Id].Path.LineTo(e.Location);
                        }
                    }
                    break;

                case SKTouchAction.Released:

                    if (temporaryDrawingPaths.ContainsKey(e.Id))
                    {
                        // Keeps the same path object from being listed, drawn and disposed twice.
                        if (!completedDrawingPaths.Contains(temporaryDrawingPaths[e.Id]))
                        {
                            completedDrawingPaths.Add(temporaryDrawingPaths[e.Id]);
                        }
                        temporaryDrawingPaths.Remove(e.Id);
                    }
                    break;

                case SKTouchAction.Cancelled:

                    if (temporaryDrawingPaths.ContainsKey(e.Id))
                    {
                        temporaryDrawingPaths.Remove(e.Id); // Remove the path.
                        // A cancelled touch is no longer in contact, so the stroke is taken off
                        // the screen and the snapshot here.
                        (sender as SKCanvasView).InvalidateSurface();
                    }
                    break;
            }

            // Repaints while a finger is down, and after a cancelled stroke above. On release the
            // path just moves lists, so the picture on screen does not change.
            if (e.InContact)
            {
                (sender as SKCanvasView).InvalidateSurface();
            }

            // SkiaSharp sends the Moved and Released events for a touch only if Handled is set
            // true, so without this no strokes would build.
            e.Handled = true;
        }

        private async void btnUpdateDrawing_Clicked(object sender, EventArgs e)
        {
            // Needs at least one paint since the last disposal; after cancel, clear or close there
            // is no snapshot until the canvas repaints.
            if (skImage != null && selectedAnswer != null)
            {
                //if there isn't any existing url for this image, we need to generate a unique one.
                // Encoded as JPEG, the format of the .jpg names the drawings are stored under; the
                // native data is disposed with the stream.
                using SKData encodedData = skImage.Encode(SKEncodedImageFormat.Jpeg, 100);

                using (Stream imageStream = encodedData.AsStream())
                {
                    // A new drawing gets a GUID name such as "3f2a….jpg", and an answer that
                    // already has a drawing reuses the file name from its stored URL.
                    string fileName = string.IsNullOrEmpty(selectedAnswer.DrawingStorageUrl) ?
                        $"{Guid.NewGuid()}.jpg" :
                        selectedAnswer.DrawingStorageUrl.ToFileName();

                    //we will need to upload the new image as well as want to keep track of any existing image(s)
                    FileUploadResult drawingImageResult = await checklistEntryViewModel.UploadDrawingImage(fileName, imageStream);

                    // Only an upload that succeeds and returns a URL updates the answer and closes
                    // the area; otherwise the canvas stays open with its strokes so the user can
                    // try again.
                    if (drawingImageResult != null &&
                        drawingImageResult.Uploaded &&
                        !string.IsNullOrEmpty(drawingImageResult.FileUrl))
                    {
                        selectedAnswer.DrawingStorageUrl = drawingImageResult.FileUrl;
                        checklistEntryViewModel.ShowDrawingArea = false;
                    }
                }
            }
        }

        private void btnCancelDrawing_Clicked(object sender, EventArgs e)
        {
            // Removes the strokes but keeps the loaded bitmap, so the repaint shows the image
            // without the unsaved drawing.
            DisposeDrawingPaths();
            DisposeSKImageSnapshot();
            canvasView.InvalidateSurface();
        }

        private async void btnClearDrawing_Clicked(object sender, EventArgs e)
        {
            // Reloads with clearCanvas set, which shows the question's own image instead of the
            // user's saved drawing.
            DisposeDrawing();
            await LoadCanvas(clearCanvas: true);
        }

        private void btnCloseDrawing_Clicked(object sender, EventArgs e)
        {
            // Closing throws away unsaved strokes without uploading them.
            DisposeDrawing();
            checklistEntryViewModel.ShowDrawingArea = false;
        }

        #region private methods

        private async Task LoadCanvas(bool clearCanvas)
        {
            checklistEntryViewModel.Busy = true;

            string drawingStorageUrl = string.Empty;

            if (clearCanvas)
            {
                // Example: with a question URL "q.jpg" and an answer URL "a.jpg", clear loads
                // "q.jpg" and a normal open loads "a.jpg".
                drawingStorageUrl = selectedAnswer.QuestionDrawingStorageUrl;
            }
            else
            {
                //show what this user has drawn on this device or original question image
                drawingStorageUrl = selectedAnswer.DrawingStorageUrl ?? selectedAnswer.QuestionDrawingStorageUrl;
            }

            if (!string.IsNullOrEmpty(drawingStorageUrl))
            {
                // AnswerImage is true when the chosen URL equals the answer's own, including on
                // clear when both URLs are the same.
                DrawingImageRequest imageRequest = new DrawingImageRequest
                {
                    FileName = drawingStorageUrl.ToFileName(),
                    AnswerImage = drawingStorageUrl == selectedAnswer.DrawingStorageUrl
                };

                var drawingImageBytes = await checklistEntryViewModel.GetDrawingImage(imageRequest);

                // When no bytes come back, the bitmap stays null and the canvas shows plain white;
                // SKBitmap.Decode returns null for data it cannot decode.
                if (drawingImageBytes != null)
                {
                    using (MemoryStream stream = new MemoryStream(drawingImageBytes))
                    {
                        stream.Seek(0, SeekOrigin.Begin);
                        drawingBitmapImage = SKBitmap.Decode(stream);
                    }
                }

                // Both branches repaint and clear Busy, so the overlay is never left busy after a
                // load.
                canvasView.InvalidateSurface();
                checklistEntryViewModel.Busy = false;
            }
            else
            {
                canvasView.InvalidateSurface();
                checklistEntryViewModel.Busy = false;
            }
        }

        /// <summary>
        /// Color precedence: the selected list color first, then the answer's saved color, then
        /// red.
        /// </summary>
        private SKColor GetDrawingColor()
        {
            SKColor drawingColor = SKColors.Red;

            bool ColorFound = false;

            if (checklistEntryViewModel.SelectedSKColor.HasValue())
            {
                ColorFound = SKColor.TryParse(checklistEntryViewModel.SelectedSKColor.Value, out drawingColor);
            }

            // if current drawing color isn't found and else if there was a previously saved color on the answer, then we will use that
            if (!ColorFound && !string.IsNullOrEmpty(selectedAnswer.DrawingColor))
            {
                ColorFound = SKColor.TryParse(selectedAnswer.DrawingColor, out drawingColor);
            }

            // A failed SKColor.TryParse still writes its out value (an empty color), so red has to
            // be set again here.
            if (!ColorFound)
            {
                //There was no color found, set default color
                drawingColor = SKColors.Red;
            }

            return drawingColor;
        }

        /// <summary>
        /// Freeing the bitmap and setting it to null makes the next paint show only white.
        /// </summary>
        private void DisposeDrawing()
        {
            if (drawingBitmapImage != null)
            {
                drawingBitmapImage.Dispose();
                drawingBitmapImage = null;
            }

            DisposeDrawingPaths();
            DisposeSKImageSnapshot();
        }

        /// <summary>
        /// After this, a Released event for a finger still down finds no path and is ignored.
        /// </summary>
        private void DisposeDrawingPaths()
        {
            //clean up skpath objects
            foreach (SKDrawingPathData completedDrawingPath in completedDrawingPaths)
            {
                if (completedDrawingPath != null)
                    completedDrawingPath.Path.Dispose();
            }
            completedDrawingPaths.Clear();

            //clean up skpath objects
            foreach (var temporaryDrawingPath in temporaryDrawingPaths)
            {
                if (temporaryDrawingPath.Value != null)
                    temporaryDrawingPath.Value.Path.Dispose();
            }
            temporaryDrawingPaths.Clear();
        }

        private void DisposeSKImageSnapshot()
        {
            if (skImage != null)
            {
                skImage.Dispose();
                skImage = null;
            }
        }

        #endregion private methods

        private void imgSignature_Tapped(object sender, TappedEventArgs e)
        {
            // The pad is cleared and the answer's stored lines are replayed onto it, so a previous
            // signature appears again for editing.
            dvSignaturePad.Clear();
            selectedAnswer = e.Parameter as ChecklistAnswerViewModel;

            if (selectedAnswer.SignatureLines != null && selectedAnswer.SignatureLines.Any())
            {
                foreach (var line in selectedAnswer.SignatureLines)
                {
                    dvSignaturePad.Lines.Add(line);
                }
            }

            checklistEntryViewModel.ShowSignaturePad = true;
        }

        private async void btnSaveSignature_Clicked(object sender, EventArgs e)
        {
            if (selectedAnswer != null)
            {
                if (dvSignaturePad.Lines != null && dvSignaturePad.Lines.Any())
                {
                    // The answer gets its own list of the lines, so clearing the pad later does
                    // not empty the answer's lines.
                    selectedAnswer.SignatureLines.ReplaceRange(dvSignaturePad.Lines.ToList());

                    // The lines are rendered to a 300x300 image on a transparent background, and
                    // its bytes become the answer's signature value.
                    using (Stream drawingViewImage = await DrawingViewService.GetImageStream(ImageLineOptions.JustLines(dvSignaturePad.Lines, new Microsoft.Maui.Graphics.Size(300, 300), Brush.Transparent)))
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            drawingViewImage.CopyTo(ms);
                            selectedAnswer.Signature.Value = ms.ToArray();
                        }
                    }
                }
                else
                {
                    // Saving an empty pad removes any signature the answer had.
                    selectedAnswer.SignatureLines.Clear();
                    selectedAnswer.Signature.Value = null;
                }
            }

            // The pad is hidden even when no answer is selected.
            checklistEntryViewModel.ShowSignaturePad = false;
        }

        private void btnClearSignature_Clicked(object sender, EventArgs e)
        {
            dvSignaturePad.Clear();
        }

        private void btnCloseSignature_Clicked(object sender, EventArgs e)
        {
            // Closing drops the pad's lines without saving them to the answer.
            dvSignaturePad.Clear();
            checklistEntryViewModel.ShowSignaturePad = false;
        }

        private async void btnDeletePhoto_Clicked(object sender, EventArgs e)
        {
            if (selectedAnswer != null && selectedAnswer.AnswerPhotos.Any())
            {
                // Runs only while the current answer still has photos, and only after the user
                // confirms.
                bool confirm = await DisplayAlert("Delete Photo", "Are you sure you want to delete this photo?", "Yes", "No");

                if (confirm)
                {
                    ChecklistAnswerPhotoViewModel photo = (sender as Button).CommandParameter as ChecklistAnswerPhotoViewModel;

                    //delete in db
                    if (photo != null)
                    {
                        // The lists on screen change only after DeletePhoto reports success, so a
                        // failed delete leaves the photo visible.
                        bool deletedPhoto = await checklistEntryViewModel.DeletePhoto(photo);

                        //remove from visible list
                        if (deletedPhoto)
                        {
                            // Both collections are changed on the main thread, because they back
                            // visible controls.
                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                checklistEntryViewModel.CurrentChecklistPhotos.Remove(photo);
                                selectedAnswer.AnswerPhotos.Remove(photo);
                            });
                        }
                    }
                }
            }
        }

        private void btnClose_Clicked(object sender, EventArgs e)
        {
            // Clearing the shared list keeps the next answer's photos from mixing with these.
            checklistEntryViewModel.CurrentChecklistPhotos.Clear();
            checklistEntryViewModel.ShowChecklistPhotos = false;
        }

        private void btnSelectSection_Clicked(object sender, EventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;

                ChecklistSectionViewModel section = (btn.CommandParameter as ChecklistSectionViewModel);

                // Selecting the section that is already selected does nothing, so its answers are
                // not rebuilt.
                if (section != null && !section.Selected)
                {
                    checklistEntryViewModel.Busy = true;
                    // The old answer views are removed before the new section's answers are built.
                    slCurrentAnswers.Children.Clear();

                    // The switch is queued to run on the main thread after this handler returns,
                    // and it clears Busy only once the new section is shown.
                    Task.Run(() =>
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            checklistEntryViewModel.OnSectionSelected(section);
                            svCurrentAnswers.ScrollToAsync(0, 0, true);
                            checklistEntryViewModel.Busy = false;
                        });
                    });
                }
            }
        }

        private void btnAddSection_Clicked(object sender, EventArgs e)
        {
            // Same flow as selecting a section: clear the answer views, then add and show the new
            // section on the main thread.
            checklistEntryViewModel.Busy = true;
            slCurrentAnswers.Children.Clear();

            Task.Run(() =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    checklistEntryViewModel.AddNewSection();
                    svCurrentAnswers.ScrollToAsync(0, 0, true);
                    checklistEntryViewModel.Busy = false;
                });
            });
        }

        private async void btnDeleteSection_Clicked(object sender, EventArgs e)
        {
            bool response = await DisplayAlert("Delete Section", "Are you sure you want to delete this section?", "Yes", "No");

            if (response)
            {
                checklistEntryViewModel.Busy = true;
                slCurrentAnswers.Children.Clear();

                // The await ends once the work is queued, not once DeleteSection finishes; Busy is
                // cleared inside the queued callback instead.
                await Task.Run(() =>
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await checklistEntryViewModel.DeleteSection();
                        await svCurrentAnswers.ScrollToAsync(0, 0, true);
                        checklistEntryViewModel.Busy = false;
                    });
                });
            }
        }

    }
}
