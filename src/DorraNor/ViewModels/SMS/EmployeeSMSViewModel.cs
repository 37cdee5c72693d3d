/*
 * Loads the signed-in employee's messages into SMSes and acknowledges single messages, reloading
 * the list after each acknowledgement. Both public methods clear the message area, drop the call
 * when Busy is set, and need a connection. GetSMSList does the fetch for both and returns null on
 * failure, which leaves the shown list unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using MvvmHelpers;
using RennoNia.Models.SMS;
using DorraNor.ApplicationModule;
using DorraNorCore.Providers;

namespace DorraNor.ViewModels.SMS
{
	/// <summary>
	/// Lists the messages sent to the employee and acknowledges the ones that ask for it.
	/// </summary>
	public class EmployeeSMSViewModel:ViewModelBase
	{
		private ObservableRangeCollection<SMSModel> smses;
		private ICommand refreshSMSesCommand;

		public ObservableRangeCollection<SMSModel> SMSes { get { return smses; } set { if (Equals(smses, value)) return; smses = value; OnPropertyChanged(nameof(SMSes)); } }
		public ICommand RefreshSMSesCommand { get { return refreshSMSesCommand; } set { if (Equals(refreshSMSesCommand, value)) return; refreshSMSesCommand = value; OnPropertyChanged(nameof(RefreshSMSesCommand)); } }

		readonly ApplicationContext applicationContext;

		public EmployeeSMSViewModel()
		{
			applicationContext = new ApplicationContext();
			Initialise();
		}

		void Initialise()
		{
			SMSes = new ObservableRangeCollection<SMSModel>();
			Refreshing = false;
			RegisterCommands();
		}

		public async Task GetEmployeeSMSModel()
		{
			ClearMessage();
			if (Busy) return;
			if (IsConnected)
			{
				Busy = true;
				List<SMSModel> models = await GetSMSList();
				// Null means the fetch failed and the error was already reported, so the old list
				// stays; otherwise the whole contents are swapped in one ReplaceRange.
				if (models != null)
					SMSes.ReplaceRange(models);
				Busy = false;
			}
			else
			{
				SetMessage(Constants.NoNetworkMessage, true);
			}
		}

		/// <summary>
		/// Once the server has acknowledged the message the list is reloaded, so it shows the
		/// message as acknowledged.
		/// </summary>
		public async Task AcknowledgeSMS(SMSModel sms)
		{
			ClearMessage();
			if (Busy) return;
			if (IsConnected)
			{
				Busy = true;
				var result = await applicationContext.smsController.AcknowledgeSMS(new AcknowledgeSMSRequest { SMSId = sms.SMSId });
				if (result.IsSuccess)
				{
					// A successful call can still report that the message was not acknowledged;
					// its ErrorMessage is shown and the list is not reloaded.
					if (result.Model.Acknowledged)
					{
						List<SMSModel> models = await GetSMSList();
						if (models != null)
							SMSes.ReplaceRange(models);
					}
					else
						SetMessage(result.Model.ErrorMessage, true);
				}
				else
					HandleAPIError(result.ScriptException);
				Busy = false;
			}
			else
			{
				SetMessage(Constants.NoNetworkMessage, true);
			}
		}

		private async Task<List<SMSModel>> GetSMSList()
		{
			var request = new EmployeeSMSRequest();
			var employeeID = SettingProvider.EmployeeID;
			// Without a stored employee id the request goes out with EmployeeId unset; a stored
			// "42" becomes 42, and text that is not a number makes Convert.ToInt32 throw
			// FormatException.
			if (!string.IsNullOrEmpty(employeeID)) request.EmployeeId = Convert.ToInt32(employeeID);

			var result = await applicationContext.smsController.GetEmployeeSMSes(request);
			if (result.IsSuccess)
				return result.Model.SMSes;

			HandleAPIError(result.ScriptException);
			return null;
		}

		private void RegisterCommands()
		{
			// Pull-to-refresh sets Refreshing; it is reset once the reload is done.
			RefreshSMSesCommand = new Command(async () =>
			{
				await GetEmployeeSMSModel();
				// Refreshing is cleared even when the load was skipped for Busy or no network, so
				// the pull-to-refresh spinner stops.
				Refreshing = false;
			});
		}
	}
}
