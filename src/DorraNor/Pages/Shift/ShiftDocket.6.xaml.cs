using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using RennoNia.Models;
using DorraNor.Browser;
using DorraNor.Enums.Shift_Docket;
using DorraNor.Models.WorkLog;
using DorraNor.Resources.Languages;
using DorraNor.ViewModels.Shift;
namespace DorraNor.Pages.Shift;
[QueryProperty("ShiftDocketId", "shiftDocketId")]
[QueryProperty("IgnoreIncompleteChecklists", "iic")]
public partial class ShiftDocket : ContentPage
{
	public ShiftDocketViewModel ViewModel { get; set; }
	public ObservableCollection<PhraseItemModel> WorkTypeDataSource { get; set; } = new();
	public ObservableCollection<PhraseItemModel> BreakMinutesSource { get; set; } = new();
	public ObservableCollection<string> Hours { get; set; } = new();
	public ObservableCollection<string> Minutes { get; set; } = new();

	/// <summary>
	/// Search for shift docket
	/// </summary>
	public string ShiftDocketSearch { get; set; }
	public ShiftDocket()
	{
		InitializeComponent();
		PopulateTimeSpanSource();
	}
	/// <summary>
	/// Handle hire company changed event
	/// </summary>
	/// <param name="employeeId"></param>
	public void OnHireCompanyChanged(string employeeId)
	{
		// ViewModel must be assigned before this is called.
		ViewModel.OnHireCompanyChanged(employeeId);
	}

	SearchResultModel searchResultModel;
	public async void SearchShiftDocket(string searchPlaceholder = null, string? shiftDocketInitSearch = null)
	{
		// Cleared first so a result left over from an earlier search cannot open a docket when
		// this dialog is cancelled.
		searchResultModel = null;
		Grid grid = new()
		{
			RowDefinitions =
			{
				new RowDefinition{ Height=new GridLength(50)},
				new RowDefinition{ Height=new GridLength(40)},
			},
			ColumnDefinitions =
			{
				new ColumnDefinition{ Width= new GridLength(50, GridUnitType.Star) },
				new ColumnDefinition{ Width= new GridLength(50, GridUnitType.Star) },
			},
			Padding = new Thickness(10, 20)
		};

		Label label = new Label
		{
			VerticalOptions = LayoutOptions.Center,
			FontSize = 15
		};

		Entry entry = new()
		{
			Placeholder = "States",
			ClearButtonVisibility = ClearButtonVisibility.WhileEditing,
			VerticalOptions = LayoutOptions.Center
		};

		Button btn = new()
		{
			Text = AppResource.Search
		};

		grid.Add(label, 0, 0);
		Grid.SetColumnSpan(label, 2);
		grid.Add(entry, 0, 1);
		grid.Add(btn, 1, 1);

		btn.Clicked += async (sender, e) =>
		{
			// Each click overwrites the stored result, so only the last search made before the
			// dialog closes decides what is opened.
			searchResultModel = await ViewModel.SearchShiftDocket(entry.Text);
		};
		await DialogService.ShowCustomAlertAsync(AppResource.Search, grid, AppResource.Cancel);
		// Nothing opens unless a search returned a docket with a non-empty id.
		if (searchResultModel == null || searchResultModel.ShiftDocketId.IsNullOrEmpty()) return;
		else
		{
			ViewModel.HideProgress();
			// Written as lowercase "true" or "false" for the "iic" query property on this page.
			string IgnoreIncompleteChecklists = searchResultModel.IgnoreIncompleteChecklists ? "true" : "false";
			// The query keys must match the QueryProperty names declared on this class, or the
			// values are not delivered.
			await Shell.Current.GoToAsync($"ShiftDocket?shiftDocketId={searchResultModel.ShiftDocketId}&iic={IgnoreIncompleteChecklists}");

		}

	}

	// Populate starttime value
	void PopulateTimeSpanSource()
	{
		for (int i = 0; i <= 23; i++)
		{
			// Pads to two digits, so 7 becomes "07".
			var item = i.ToString().PadLeft(2, '0');
			Hours.Add(item);
		}
		// Steps by 15 while i stays at or below 30, which yields "00", "15" and "30".
		for (int i = 0; i <= 30; i += 15)
		{
			var item = i.ToString().PadLeft(2, '0');
			Minutes.Add(item);
		}
	}
}


public class BreakMinutesItem
{
	public string StringValue { get; set; }
	public decimal DecimalValue { get; set; }
	/// <summary>
	/// Returns StringValue so a control that shows the item displays that text.
	/// </summary>
	public override string ToString() => StringValue;
}
