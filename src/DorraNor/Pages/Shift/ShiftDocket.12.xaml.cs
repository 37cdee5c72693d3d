using CommunityToolkit.Maui.Core.Extensions;
using SkiaSharp;
using Syncfusion.Maui.Core.Carousel;
using Syncfusion.Maui.PdfViewer;
using DorraNor.Pages.Shift.SDDataTemplateSelectors;
using DorraNor.ViewModels.Shift;

namespace DorraNor.Pages.Shift;

[QueryProperty(nameof(ShiftDocketId), "shiftDocketId")]
[QueryProperty(nameof(IgnoreIncompleteChecklists), "iic")]
public partial class ShiftDocket : ContentPage
{
    // field
    private readonly IServiceProvider _appServices;
    private readonly ShiftDocketViewModel _shiftDocketViewModel;
    private string _shiftDocketId;
    private bool _hasAppeared = false;
    private CarouselViewItem? _lastCarouselViewItem;
    private int? _docketItemPosition = null;
    // ctor
    public ShiftDocket(ShiftDocketViewModel shiftDocketViewModel, IServiceProvider appServices)
    {
        _appServices = appServices;
        InitializeComponent();
        _shiftDocketViewModel = shiftDocketViewModel;
        BindingContext = _shiftDocketViewModel;
        // Auto-scroll to each newly added carousel item; the handler is never removed, so it lives
        // as long as this page and its view model.
        _shiftDocketViewModel.ShiftDocketCarouselItems.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnDocketCollectionChanged);
    }
    // query props
    #region QP
    // ShiftDocketId
    public string ShiftDocketId
    {
        get
        {
            return _shiftDocketId;
        }
        set
        {
            _shiftDocketId = value;
            // Loading starts as soon as navigation sets the query property, and runs again each
            // time a new id is set.
            _shiftDocketViewModel.LoadShiftDocketCarouselItems(_shiftDocketId);
        }
    }
    // IgnoreIncompleteChecklists
    public bool IgnoreIncompleteChecklists { get; set; }
    #endregion
    // events
    private void OnDocketCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Only additions move the carousel; removals, resets and replacements leave the current
        // position as it is.
        if(e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Add) { return; }
        // Not animated, so when items are added one by one the view jumps straight to the newest
        // one instead of stepping through each.
        ShiftDocketCarousel.ScrollTo(e.NewStartingIndex, ScrollPosition.Center, false);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // The overlay and button setup must run only once, even though OnAppearing fires again
        // each time the page returns to view.
        if (!_hasAppeared)
        {
            // Deferred so that layout has measured the overlay first; for example, a 900-unit
            // overlay starts 300 down.
            Dispatcher.Dispatch(() =>
            {
                double showPosY = ShiftDocketPageOverlay.MeasuredHeight / 3;
                ShiftDocketPageOverlay.TranslationY = showPosY;

                // Recomputed on every size change so the button stays 10 units below the editor's
                // current measured height, drawn at half scale.
                ui_btn_Done.SizeChanged += (s, e) =>
                {
                    ui_btn_Done.TranslationY = ui_editor_BoardReason.MeasuredHeight + 10;
                    ui_btn_Done.ScaleX = .5;
                    ui_btn_Done.ScaleY = .5;
                };
                // Set inside the dispatched action, so the flag only flips once the setup has
                // actually run.
                _hasAppeared = true;
            });
        }
    }

    // arrow board item template
    private DataTemplate CreateArrowBoardItemTemplate()
    {
        return new DataTemplate(() =>
        {
            var itemLayout = new VerticalStackLayout
            {
                Style = FindResource("sl-listitem") as Style
            };

            var typeTitle = new Label
            {
                Text = "Type",
                Style = FindResource("dt") as Style
            };
            itemLayout.Children.Add(typeTitle);

            var typeValue = new Label
            {
                Style = FindResource("dd") as Style,
                Margin = new Thickness(0, 0, 0, 10)
            };
            typeValue.SetBinding(Label.TextProperty, nameof(ShiftDocketArrowBoardViewModel.ArrowBoardType));
            itemLayout.Children.Add(typeValue);

            var regoTitle = new Label
            {
                Text = "Rego",
                Style = FindResource("dt") as Style
            };
            itemLayout.Children.Add(regoTitle);

            var regoValue = new Label
            {
                Style = FindResource("dd") as Style,
                Margin = new Thickness(0, 0, 0, 10)
            };
            regoValue.SetBinding(Label.TextProperty, nameof(ShiftDocketArrowBoardViewModel.Rego));
            itemLayout.Children.Add(regoValue);

            var addToAfterCareButton = new Button
            {
                Text = "Add to After Care",
                Style = FindResource("btn-default") as Style,
                Margin = new Thickness(0, 0, 0, 10),
                HeightRequest = 50
            };
            addToAfterCareButton.SetBinding(Button.CommandProperty, nameof(ShiftDocketArrowBoardViewModel.AddToAfterCareCommand));
            // The button and the label below bind to the same flag with opposite values, so
            // exactly one of them shows.
            addToAfterCareButton.SetBinding(VisualElement.IsVisibleProperty, nameof(ShiftDocketArrowBoardViewModel.CanAddToAfterCare));
            itemLayout.Children.Add(addToAfterCareButton);

            var addedToAfterCareLabel = new Label
            {
                Style = FindResource("highlight") as Style,
                Margin = new Thickness(0, 0, 0, 10),
                Text = "Added to After Care"
            };
            addedToAfterCareLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(
                nameof(ShiftDocketArrowBoardViewModel.CanAddToAfterCare),
                converter: FindResource("NegateBooleanConverter") as IValueConverter));
            itemLayout.Children.Add(addedToAfterCareLabel);

            var separator = new BoxView
            {
                Style = FindResource("separator") as Style
            };
            itemLayout.Children.Add(separator);

            return itemLayout;
        });
    }

    /// <summary>
    /// Looks up page resources before application resources; a missing key yields null, which
    /// leaves that style or converter unset rather than throwing.
    /// </summary>
    private object? FindResource(string key)
    {
        if (Resources.TryGetValue(key, out object value)) { return value; }
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value)) { return value; }
        return null;
    }
}
