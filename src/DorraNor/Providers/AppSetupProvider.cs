using DorraNor.ApplicationModule;
using RennoNia.Models.UI;

namespace DorraNor.Providers
{
	/// <summary>
	/// Holds the company's app setup, loaded once after login, and the labels it supplies.
	/// </summary>
	public static class AppSetupProvider
	{
		public static AppSetupModel AppSetupModel { get; private set; }

		/// <summary>
		/// Why the last Initialize failed; empty after a success.
		/// </summary>
		public static string AppSetupError { get; private set; }

		public static async Task<bool> Initialize()
		{
			var result = await new ApplicationContext().uiController.AppSetupModel();

			if (result.IsSuccess)
			{
				AppSetupModel = result.Model;
				AppSetupError = string.Empty;
			}
			else
			{
				AppSetupError = result.ScriptException?.Message;
			}

			return result.IsSuccess;
		}

		/// <summary>
		/// The company's label for key, or defaultValue when it has none.
		/// </summary>
		public static string GetDisplayLabel(string key, string defaultValue, bool plural = false)
		{
			var label = AppSetupModel?.DisplayLabels?.FirstOrDefault(l => l.Key == key);

			if (label == null)
				return defaultValue;

			return plural ? label.PluralLabel : label.Label;
		}

		/// <summary>
		/// A ShiftRoleTypes value as the company names it; without a label the role name itself,
		/// with "s" added for the plural.
		/// </summary>
		public static string GetShiftRoleDisplayName(string shiftRole, bool plural)
		{
			return GetDisplayLabel(shiftRole, plural ? shiftRole + "s" : shiftRole, plural);
		}
	}
}
