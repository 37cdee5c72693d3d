/*
 * Builds the list-row cell for a traffic controller on the shift details page in code and looks up
 * its styles and converters by key. LoadTrafficControllerTemplate stacks labels for the name,
 * meeting point, depot start, site start, phone and licence, each bound to a property of the row's
 * binding context. The call actions bind to a command on the lvTrafficControllers element's
 * binding context instead of the row item, and pass the row's phone number. Every style and
 * converter goes through FindTemplateResource while the cell is built, so one missing key throws
 * and no cell is returned.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;

namespace DorraNor.Pages.Shift
{
	public partial class ShiftDetails : ContentPage
	{
		/// <summary>
		/// Builds a new ViewCell tree on each call; nothing is cached between calls.
		/// </summary>
		private ViewCell LoadTrafficControllerTemplate()
		{
			var cell = new ViewCell();
			// Gives the cell a NameScope of its own, separate from the page's scope.
			NameScope.SetNameScope(cell, new NameScope());

			// Found once per cell and used as the explicit source of the command bindings below,
			// so "BindingContext.MakeCallCommand" resolves against that element's context and not
			// against the row item.
			var trafficControllers = this.FindByName("lvTrafficControllers");

			var layout = new VerticalStackLayout();
			layout.Style = (Style)FindTemplateResource("sl-listitem");
			layout.Padding = new Thickness(0, 0, 0, 10);
			layout.GestureRecognizers.Add(new TapGestureRecognizer());

			var employeeName = new Label();
			employeeName.SetBinding(Label.TextProperty, new Binding("EmployeeName"));
			employeeName.Style = (Style)FindTemplateResource("dd");
			layout.Children.Add(employeeName);

			var meetAtTitle = new Label { Text = "Meet At" };
			meetAtTitle.Style = (Style)FindTemplateResource("dt");
			meetAtTitle.Padding = new Thickness(0, 10, 0, 0);
			layout.Children.Add(meetAtTitle);

			var meetAt = new Label();
			meetAt.SetBinding(Label.TextProperty, new Binding("MeetAtSiteText"));
			meetAt.Style = (Style)FindTemplateResource("dd");
			layout.Children.Add(meetAt);

			var depotStart = new VerticalStackLayout();
			// NegateBooleanConverter inverts MeetAtSite, so the depot block shows only when the
			// controller does not meet at the site. For example, MeetAtSite true gives IsVisible
			// false.
			depotStart.SetBinding(VisualElement.IsVisibleProperty, new Binding("MeetAtSite", converter: (IValueConverter)FindTemplateResource("NegateBooleanConverter")));
			depotStart.Padding = new Thickness(0, 10, 0, 0);

			var depotStartTitle = new Label { Text = "Start Depot" };
			depotStartTitle.Style = (Style)FindTemplateResource("dt");
			depotStart.Children.Add(depotStartTitle);

			var depotStartValue = new Label();
			depotStartValue.Style = (Style)FindTemplateResource("dd");
			var depotStartText = new FormattedString();
			var depotStartTime = new Span { FontAttributes = FontAttributes.Bold };
			// Bound to "DepotStartTime"; the bound property name must match exactly or
			// the time stays blank.
			depotStartTime.SetBinding(Span.TextProperty, new Binding("DepotStartTime", converter: (IValueConverter)FindTemplateResource("DisplayTimeTextConverter")));
			depotStartText.Spans.Add(depotStartTime);
			// A literal space span keeps the bold time and the red date from running together in
			// one label.
			depotStartText.Spans.Add(new Span { Text = " " });
			var depotStartDate = new Span { TextColor = Colors.Red, FontAttributes = FontAttributes.Bold };
			// The date span uses a different converter from the time span, but it follows the same
			// three-span layout.
			depotStartDate.SetBinding(Span.TextProperty, new Binding("DepotStartDateText", converter: (IValueConverter)FindTemplateResource("DisplayDateTextConverter")));
			depotStartText.Spans.Add(depotStartDate);
			depotStartValue.FormattedText = depotStartText;
			depotStart.Children.Add(depotStartValue);
			layout.Children.Add(depotStart);

			var siteStartTitle = new Label { Text = "Start Site" };
			siteStartTitle.Style = (Style)FindTemplateResource("dt");
			siteStartTitle.Padding = new Thickness(0, 10, 0, 0);
			layout.Children.Add(siteStartTitle);

			var siteStartValue = new Label();
			siteStartValue.Style = (Style)FindTemplateResource("dd");
			var siteStartText = new FormattedString();
			var siteStartTime = new Span { FontAttributes = FontAttributes.Bold };
			siteStartTime.SetBinding(Span.TextProperty, new Binding("SiteStartTime", converter: (IValueConverter)FindTemplateResource("DisplayTimeTextConverter")));
			siteStartText.Spans.Add(siteStartTime);
			siteStartText.Spans.Add(new Span { Text = " " });
			var siteStartDate = new Span { TextColor = Colors.Red, FontAttributes = FontAttributes.Bold };
			siteStartDate.SetBinding(Span.TextProperty, new Binding("SiteStartDateText", converter: (IValueConverter)FindTemplateResource("DisplayDateTextConverter")));
			siteStartText.Spans.Add(siteStartDate);
			siteStartValue.FormattedText = siteStartText;
			// Unlike the depot block, the site start rows have no visibility binding, so they show
			// for every row.
			layout.Children.Add(siteStartValue);

			var phoneGrid = new Grid();
			// The whole phone section, with its title, number and button, is hidden when
			// HidePhoneNumber is true.
			phoneGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("HidePhoneNumber", converter: (IValueConverter)FindTemplateResource("NegateBooleanConverter")));
			phoneGrid.Padding = new Thickness(0, 10, 0, 0);
			// Row 0 sizes to the title. Row 1 is fixed at 40, the same as the Call button's
			// HeightRequest, so the button fits the row exactly.
			phoneGrid.RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto), new RowDefinition(new GridLength(40)));
			phoneGrid.ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star));
			phoneGrid.RowSpacing = 0;

			var phoneTitle = new Label { Text = "Phone Number" };
			phoneTitle.Style = (Style)FindTemplateResource("dt");
			Grid.SetColumn(phoneTitle, 0);
			// With no row set, the title sits in row 0 and spans both columns above the number and
			// the button.
			Grid.SetColumnSpan(phoneTitle, 2);
			phoneGrid.Children.Add(phoneTitle);

			var phoneNumber = new Label();
			Grid.SetRow(phoneNumber, 1);
			Grid.SetColumn(phoneNumber, 0);
			phoneNumber.SetBinding(Label.TextProperty, new Binding("PhoneNumber"));
			phoneNumber.Style = (Style)FindTemplateResource("highlight");
			phoneNumber.VerticalTextAlignment = TextAlignment.Center;
			var phoneTap = new TapGestureRecognizer();
			// Tapping the number label runs the same command with the same parameter as the Call
			// button, so either control starts a call.
			phoneTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.MakeCallCommand", source: trafficControllers));
			phoneTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("PhoneNumber"));
			phoneNumber.GestureRecognizers.Add(phoneTap);
			phoneGrid.Children.Add(phoneNumber);

			var callButton = new Button { Text = "Call" };
			Grid.SetRow(callButton, 1);
			Grid.SetColumn(callButton, 1);
			callButton.Style = (Style)FindTemplateResource("btn-secondary");
			callButton.HeightRequest = 40d;
			callButton.WidthRequest = 60d;
			callButton.HorizontalOptions = LayoutOptions.Start;
			callButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.MakeCallCommand", source: trafficControllers));
			callButton.SetBinding(Button.CommandParameterProperty, new Binding("PhoneNumber"));
			// Only the button's visibility depends on whether PhoneNumber converts to true. The
			// number label stays visible in either case.
			callButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("PhoneNumber", converter: (IValueConverter)FindTemplateResource("StringToBooleanConverter")));
			phoneGrid.Children.Add(callButton);
			layout.Children.Add(phoneGrid);

			var licenceTitle = new Label { Text = "Licence" };
			licenceTitle.Style = (Style)FindTemplateResource("dt");
			licenceTitle.Padding = new Thickness(0, 10, 0, 0);
			layout.Children.Add(licenceTitle);

			var licence = new Label();
			licence.SetBinding(Label.TextProperty, new Binding("License"));
			licence.Style = (Style)FindTemplateResource("dd");
			layout.Children.Add(licence);

			var separator = new BoxView();
			separator.Style = (Style)FindTemplateResource("separator");
			separator.Margin = new Thickness(0, 5, 0, 0);
			layout.Children.Add(separator);

			// The stack becomes the cell's only view.
			cell.View = layout;
			return cell;
		}

		/// <summary>
		/// Searches the page's Resources first and then the application's, so a page key hides an
		/// application key with the same name. Callers cast the result straight to Style or
		/// IValueConverter, so a key that holds another type fails at the cast. A key found in
		/// neither place throws KeyNotFoundException.
		/// </summary>
		private object FindTemplateResource(string key)
		{
			if (Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}
	}
}
