/*
 * Builds, in code, the view shown for each work time entry: a grid whose first row stacks title
 * and value labels bound to the entry's properties, and whose second row holds a thin separator.
 * CreateWorkTimeItemTemplate wraps CreateWorkTimeItemView in a DataTemplate, and the bindings use
 * paths named after EmployeeWorkTimeItem members, so they resolve against each entry's binding
 * context. CreateTitleLabel and CreateValueLabel give labels the "dt" and "dd" styles.
 * FindResource looks up every style and converter, first in the page's resources and then in the
 * application's. The page also exposes two bindable properties, ValidWorkTimes and WorkTimeError.
 */
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using System;
using RennoNia.Models.Employee;

namespace DorraNor.Pages.Employee;

public partial class EmployeeWorkTime : ContentPage
{
    #region Properties

    /// <summary>
    /// Defaults to false; the template binds to the entry's own ValidWorkTimes, not to this
    /// page-level property.
    /// </summary>
    public static readonly BindableProperty ValidWorkTimesProperty =
        BindableProperty.Create(nameof(ValidWorkTimes), typeof(bool), typeof(EmployeeWorkTime), false);
    public bool ValidWorkTimes
    {
        get { return (bool)GetValue(ValidWorkTimesProperty); }
        set { SetValue(ValidWorkTimesProperty, value); }
    }

    /// <summary>
    /// Defaults to null; the template's error label binds to the entry's WorkTimeError, not to this
    /// one.
    /// </summary>
    public static readonly BindableProperty WorkTimeErrorProperty =
        BindableProperty.Create(nameof(WorkTimeError), typeof(string), typeof(EmployeeWorkTime), null);
    public string WorkTimeError
    {
        get { return (string)GetValue(WorkTimeErrorProperty); }
        set { SetValue(WorkTimeErrorProperty, value); }
    }

    #endregion

    #region Work Time Item Template

    /// <summary>
    /// The factory delegate form makes the template call CreateWorkTimeItemView for each realised
    /// item, so every row gets its own view tree instead of sharing one.
    /// </summary>
    private DataTemplate CreateWorkTimeItemTemplate() => new DataTemplate(CreateWorkTimeItemView);

    private View CreateWorkTimeItemView()
    {
        // The star row gives the details all remaining height; the second row is fixed at 2 units
        // for the separator.
        var grid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(new GridLength(2))
            }
        };

        var details = new VerticalStackLayout { Spacing = 1 };
        Grid.SetRow(details, 0);

        // Shift date and type
        details.Children.Add(CreateTitleLabel("Shift Date - Type", false));

        var shiftDateSpan = new Span { FontAttributes = FontAttributes.Bold };
        // If "DisplayDateTextConverter" is not found, FindResource returns null and the date binds
        // without conversion.
        shiftDateSpan.SetBinding(Span.TextProperty,
            new Binding(nameof(EmployeeWorkTimeItem.ShiftDate), converter: FindResource<IValueConverter>("DisplayDateTextConverter")));

        var shiftTypeSpan = new Span
        {
            Style = FindResource<Style>("dd"),
            FontAttributes = FontAttributes.Bold
        };
        // The format puts the dash in front of the type, so ShiftType "Night" reads " - Night"
        // right after the date span.
        shiftTypeSpan.SetBinding(Span.TextProperty,
            new Binding(nameof(EmployeeWorkTimeItem.ShiftType), stringFormat: " - {0}"));

        var shiftLabel = new Label { Style = FindResource<Style>("dd") };
        var shiftText = new FormattedString();
        shiftText.Spans.Add(shiftDateSpan);
        shiftText.Spans.Add(shiftTypeSpan);
        shiftLabel.FormattedText = shiftText;
        details.Children.Add(shiftLabel);

        // Depot, client, location and work type
        details.Children.Add(CreateTitleLabel("Depot", true));
        details.Children.Add(CreateValueLabel(nameof(EmployeeWorkTimeItem.Depot)));

        details.Children.Add(CreateTitleLabel("Client", true));
        details.Children.Add(CreateValueLabel(nameof(EmployeeWorkTimeItem.Client)));

        details.Children.Add(CreateTitleLabel("Location", true));
        details.Children.Add(CreateValueLabel(nameof(EmployeeWorkTimeItem.Location)));

        details.Children.Add(CreateTitleLabel("WorkType", true));
        details.Children.Add(CreateValueLabel(nameof(EmployeeWorkTimeItem.WorkType)));

        // Start and finish
        details.Children.Add(CreateTitleLabel("Start", true));
        details.Children.Add(CreateValueLabel(nameof(EmployeeWorkTimeItem.StartDateTime),
            FindResource<IValueConverter>("DisplayDateTimeTextConverter")));

        details.Children.Add(CreateTitleLabel("Finish", true));
        details.Children.Add(CreateValueLabel(nameof(EmployeeWorkTimeItem.FinishDateTime),
            FindResource<IValueConverter>("DisplayDateTimeTextConverter")));

        // Break
        details.Children.Add(CreateTitleLabel("Break", true));

        var breakLayout = new HorizontalStackLayout { Spacing = 5 };

        var breakStartLabel = CreateValueLabel(nameof(EmployeeWorkTimeItem.BreakStartDateTime),
            FindResource<IValueConverter>("DisplayDateTimeTextConverter"));
        // The break start and the dash after it are hidden when BreakStartDateTime is null,
        // leaving only the minutes and the word "Minutes" on this row.
        breakStartLabel.SetBinding(VisualElement.IsVisibleProperty,
            new Binding(nameof(EmployeeWorkTimeItem.BreakStartDateTime), converter: FindResource<IValueConverter>("IsNotNullConverter")));
        breakLayout.Children.Add(breakStartLabel);

        var breakSeparatorLabel = new Label { Text = " - ", Style = FindResource<Style>("dd") };
        breakSeparatorLabel.SetBinding(VisualElement.IsVisibleProperty,
            new Binding(nameof(EmployeeWorkTimeItem.BreakStartDateTime), converter: FindResource<IValueConverter>("IsNotNullConverter")));
        breakLayout.Children.Add(breakSeparatorLabel);

        // Break minutes have no visibility binding, so they always show.
        breakLayout.Children.Add(CreateValueLabel(nameof(EmployeeWorkTimeItem.BreakMinutes)));
        breakLayout.Children.Add(new Label { Text = "Minutes", Style = FindResource<Style>("dd") });

        details.Children.Add(breakLayout);

        // Worked hours
        var workedHoursTitle = CreateTitleLabel("Worked Hours", true);
        // The worked hours title and value show only while the entry's ValidWorkTimes is true; the
        // error label further down binds to the negated value instead.
        workedHoursTitle.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(EmployeeWorkTimeItem.ValidWorkTimes)));
        details.Children.Add(workedHoursTitle);

        var workHoursSpan = new Span { Style = FindResource<Style>("dd") };
        workHoursSpan.SetBinding(Span.TextProperty,
            new Binding(nameof(EmployeeWorkTimeItem.WorkHours), stringFormat: "{0} Hours"));

        var workMinutesSpan = new Span { Style = FindResource<Style>("dd") };
        // The leading space keeps the spans apart: WorkHours 7 and WorkMinutes 30 render as "7
        // Hours 30 Minutes".
        workMinutesSpan.SetBinding(Span.TextProperty,
            new Binding(nameof(EmployeeWorkTimeItem.WorkMinutes), stringFormat: " {0} Minutes"));

        var workedHoursLabel = new Label { Style = FindResource<Style>("dd") };
        workedHoursLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(EmployeeWorkTimeItem.ValidWorkTimes)));
        var workedHoursText = new FormattedString();
        workedHoursText.Spans.Add(workHoursSpan);
        workedHoursText.Spans.Add(workMinutesSpan);
        workedHoursLabel.FormattedText = workedHoursText;
        details.Children.Add(workedHoursLabel);

        // Error shown when the work times are not valid
        var errorLabel = new Label
        {
            Style = FindResource<Style>("error"),
            Padding = new Thickness(0, 10, 0, 0)
        };
        errorLabel.SetBinding(Label.TextProperty, new Binding(nameof(EmployeeWorkTimeItem.WorkTimeError)));
        errorLabel.SetBinding(VisualElement.IsVisibleProperty,
            new Binding(nameof(EmployeeWorkTimeItem.ValidWorkTimes), converter: FindResource<IValueConverter>("NegateBooleanConverter")));
        details.Children.Add(errorLabel);

        grid.Children.Add(details);

        var separator = new BoxView { Style = FindResource<Style>("separator") };
        // The separator goes in the fixed 2-unit row under the details.
        Grid.SetRow(separator, 1);
        grid.Children.Add(separator);

        return grid;
    }

    private Label CreateTitleLabel(string text, bool padded)
    {
        var label = new Label { Text = text, Style = FindResource<Style>("dt") };
        // Only the first title, the shift heading, is unpadded; each later title gets 10 units on
        // top to set its group apart.
        if (padded)
            label.Padding = new Thickness(0, 10, 0, 0);
        return label;
    }

    private Label CreateValueLabel(string path, IValueConverter converter = null)
    {
        var label = new Label { Style = FindResource<Style>("dd") };
        // When converter is null, the bound value goes to the label text without conversion.
        label.SetBinding(Label.TextProperty, new Binding(path, converter: converter));
        return label;
    }

    private T FindResource<T>(string key) where T : class
    {
        // Page resources are checked first, so a key defined on the page shadows the same key in
        // the application.
        if (Resources.TryGetValue(key, out var value))
            return value as T;
        // When Application.Current is null, the comparison with true fails, and the method returns
        // null. A value of the wrong type also yields null, because of "as".
        if (Application.Current?.Resources.TryGetValue(key, out value) == true)
            return value as T;
        return null;
    }

    #endregion
}
