/*
 * Keeps the shift docket page's picker sources as observable collections, fills the hour and
 * minute lists with two-digit strings, and defines an item that shows its text value.
 */
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using RennoNia.Models;
using DorraNor.ViewModels.Shift;
using DorraNor.ViewModels.Shift.Docket;
namespace DorraNor.Pages.Shift;
[QueryProperty("ShiftDocketId", "shiftDocketId")]
[QueryProperty("IgnoreIncompleteChecklists", "iic")]
public partial class ShiftDocket : ContentPage
{
	public ShiftDocketViewModel ViewModel { get; set; }
	public ObservableCollection<PhraseItemModel> WorkTypeDataSource { get; set; } = new();
	public ObservableCollection<PhraseItemModel> BreakMinutesSource { get; set; } = new();
	/// <summary>
	/// Hours and Minutes stay empty until PopulateTimeSpanSource runs, and each call appends, so a
	/// second call repeats every entry.
	/// </summary>
	public ObservableCollection<string> Hours { get; set; } = new();
	public ObservableCollection<string> Minutes { get; set; } = new();

	/// <summary>
	/// Search for shift docket
	/// </summary>
	public string ShiftDocketSearch { get; set; }
	// Populate starttime value
	void PopulateTimeSpanSource()
	{
		// Runs 0 through 23 inclusive for 24 entries, and PadLeft turns 7 into "07".
		for (int i = 0; i <= 23; i++)
		{
			var item = i.ToString().PadLeft(2, '0');
			Hours.Add(item);
		}
		// Steps by 15 while i stays at or below 45, which yields "00", "15", "30" and "45".
		for (int i = 0; i <= 45; i += 15)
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
	/// Any display that uses ToString shows StringValue rather than DecimalValue.
	/// </summary>
	public override string ToString() => StringValue;
}
