/*
 * Backs the general checklist screen. It loads depots, checklist templates and existing checklists
 * from the server, starts a new checklist from a chosen template, deletes checklists, and
 * downloads a checklist's report to view, open in the app or save. Every server call goes through
 * the checklist controller of an ApplicationContext created in the constructor. Most of these
 * calls first check the shared Busy flag and IsConnected, and show a message when offline.
 * Choosing a depot fires the depot Validatable's change hook, which reloads that depot's
 * templates. Results replace the observable collections in place, and a created checklist is
 * announced through WeakReferenceMessenger rather than added to the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using MvvmHelpers;
using RennoNia.Models;
using RennoNia.Models.Checklist;
using RennoNia.Models.Core;
using RennoNia.Models.Document;
using RennoNia.Models.Enums;
using RennoNia.Models.Extensions;
using DorraNor.ApplicationModule;
using DorraNorCore.Messages;
using DorraNor.Validations;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Controls;

namespace DorraNor.ViewModels.Checklist
{
	/// <summary>
	/// GeneralChecklistViewModel
	/// </summary>
	public class GeneralChecklistViewModel : ViewModelBase
	{
		#region --- Members ---

		/// <summary>
		/// Created once per view model in the constructor; its checklistController serves every
		/// server request made here.
		/// </summary>
		private readonly ApplicationContext applicationContext;
		private ObservableRangeCollection<ChecklistItemViewModel> _checklistItems;
		private Validatable<PhraseItemModel> _selectedChecklistTemplateItem;
		private ObservableRangeCollection<PhraseItemModel> _depots;
		private Validatable<PhraseItemModel> _selectedDepot;
		private ObservableRangeCollection<PhraseItemModel> _checklistTemplates;
		private int _employeeActiveShifts;
		private bool _showCreateChecklist;
		private bool _showDepotSelection;
		private bool _showMissingChecklistReportGuide;
		private ICommand _addChecklistCommand;
		private ICommand _cancelChecklistCommand;
		private ICommand _reloadChecklistItemsCommand;
		private ICommand _viewChecklistReportCommand;
		private ICommand _openChecklistReportInAppCommand;
		private ICommand _saveChecklistReportCommand;
		#endregion


		#region --- Public Properties ---
		/// <summary>
		/// Each property setter below raises PropertyChanged only when the new value differs, so
		/// assigning the same instance or value causes no UI refresh.
		/// </summary>
		public ObservableRangeCollection<ChecklistItemViewModel> ChecklistItems
		{
			get => _checklistItems;
			set
			{
				if (Equals(_checklistItems, value))
					return;

				_checklistItems = value;
				OnPropertyChanged();
			}
		}
		public Validatable<PhraseItemModel> SelectedChecklistTemplateItem
		{
			get => _selectedChecklistTemplateItem;
			set
			{
				if (Equals(_selectedChecklistTemplateItem, value))
					return;

				_selectedChecklistTemplateItem = value;
				OnPropertyChanged();
			}
		}
		public ObservableRangeCollection<PhraseItemModel> Depots
		{
			get => _depots;
			set
			{
				if (Equals(_depots, value))
					return;

				_depots = value;
				OnPropertyChanged();
			}
		}
		public Validatable<PhraseItemModel> SelectedDepot
		{
			get => _selectedDepot;
			set
			{
				if (Equals(_selectedDepot, value))
					return;

				_selectedDepot = value;
				OnPropertyChanged();
			}
		}
		public ObservableRangeCollection<PhraseItemModel> ChecklistTemplates
		{
			get => _checklistTemplates;
			set
			{
				if (Equals(_checklistTemplates, value))
					return;

				_checklistTemplates = value;
				OnPropertyChanged();
			}
		}
		public int EmployeeActiveShifts
		{
			get => _employeeActiveShifts;
			set
			{
				if (_employeeActiveShifts == value)
					return;

				_employeeActiveShifts = value;
				OnPropertyChanged();
			}
		}
		public bool ShowCreateChecklist
		{
			get => _showCreateChecklist;
			set
			{
				if (_showCreateChecklist == value)
					return;

				_showCreateChecklist = value;
				OnPropertyChanged();
			}
		}
		public bool ShowDepotSelection
		{
			get => _showDepotSelection;
			set
			{
				if (_showDepotSelection == value)
					return;

				_showDepotSelection = value;
				OnPropertyChanged();
			}
		}
		public bool ShowMissingChecklistReportGuide
		{
			get => _showMissingChecklistReportGuide;
			set
			{
				if (_showMissingChecklistReportGuide == value)
					return;

				_showMissingChecklistReportGuide = value;
				OnPropertyChanged();
			}
		}
		#endregion

		#region --- Public Command Properties ---
		public ICommand AddChecklistCommand
		{
			get => _addChecklistCommand;
			set
			{
				if (Equals(_addChecklistCommand, value))
					return;

				_addChecklistCommand = value;
				OnPropertyChanged();
			}
		}
		public ICommand CancelChecklistCommand
		{
			get => _cancelChecklistCommand;
			set
			{
				if (Equals(_cancelChecklistCommand, value))
					return;

				_cancelChecklistCommand = value;
				OnPropertyChanged();
			}
		}
		public ICommand ReloadChecklistItemsCommand
		{
			get => _reloadChecklistItemsCommand;
			set
			{
				if (Equals(_reloadChecklistItemsCommand, value))
					return;

				_reloadChecklistItemsCommand = value;
				OnPropertyChanged();
			}
		}
		public ICommand ViewChecklistReportCommand
		{
			get => _viewChecklistReportCommand;
			set
			{
				if (Equals(_viewChecklistReportCommand, value))
					return;

				_viewChecklistReportCommand = value;
				OnPropertyChanged();
			}
		}
		public ICommand OpenChecklistReportInAppCommand
		{
			get => _openChecklistReportInAppCommand;
			set
			{
				if (Equals(_openChecklistReportInAppCommand, value))
					return;

				_openChecklistReportInAppCommand = value;
				OnPropertyChanged();
			}
		}
		public ICommand SaveChecklistReportCommand
		{
			get => _saveChecklistReportCommand;
			set
			{
				if (Equals(_saveChecklistReportCommand, value))
					return;

				_saveChecklistReportCommand = value;
				OnPropertyChanged();
			}
		}
		#endregion

		#region --- Constructors ---
		/// <summary>
		/// Initialise runs here so that the collections and both Validatables exist before OnLoad
		/// or any command dereferences them.
		/// </summary>
		public GeneralChecklistViewModel()
		{
			this.applicationContext = new ApplicationContext();

			this.Initialise();
		}
		#endregion

		#region --- Overrides ---
		/// <summary>
		/// Runs on every load: it drops the previous depot choice, then reloads the whole model. If
		/// a request is still Busy, the reload is skipped without a message.
		/// </summary>
		public async override void OnLoad()
		{
			base.OnLoad();
			SelectedDepot.Value = null;

			await GetGeneralChecklistModel();
		}

		public override void OnUnload()
		{
			base.OnUnload();
		}
		#endregion

		#region --- Private Helpers ---

		private void Initialise()
		{
			Depots = new ObservableRangeCollection<PhraseItemModel>();
			ChecklistTemplates = new ObservableRangeCollection<PhraseItemModel>();
			ChecklistItems = new ObservableRangeCollection<ChecklistItemViewModel>();

			RegisterValidations();
			RegisterCommands();
		}

		/// <summary>
		/// Fetches depots, templates, checklists and the employee's active shift count in one
		/// request and hands them to Update. A second call while Busy returns straight away;
		/// offline, it only shows a message.
		/// </summary>
		public async Task GetGeneralChecklistModel()
		{
			this.ClearMessage();
			if (Busy)
				return;

			if (IsConnected)
			{
				Busy = true;
				GeneralChecklistRequest request = new GeneralChecklistRequest();
				// Only the date part of the current local time is sent.
				request.CurrentDate = DateTime.Now.Date.ToDateString();
				var result = await this.applicationContext.checklistController.GeneralChecklistModel(request);
				if (result.IsSuccess)
				{
					this.Update(result.Model);
				}
				else
				{
					this.HandleAPIError(result.ScriptException);
				}

				Busy = false;
			}
			else
			{
				this.SetMessage("Network connection required.", true);
			}
		}

		/// <summary>
		/// An id that matches no listed checklist does nothing and shows no message.
		/// SingleOrDefault throws if two items share the id.
		/// </summary>
		public async Task DeleteChecklist(int checkListId)
		{
			this.ClearMessage();
			if (Busy)
				return;

			if (IsConnected)
			{
				var checklistItem = ChecklistItems.SingleOrDefault(c => c.ChecklistId == checkListId);
				if (checklistItem != null)
				{
					Busy = true;
					LinkedItem request = new LinkedItem { Id = checkListId };
					var result = await this.applicationContext.checklistController.DeleteChecklist(request);
					// Busy is cleared before the result is checked. The item is removed from the
					// list on success; a refusal keeps it and shows the server's reason.
					Busy = false;
					if (result.IsSuccess)
					{
						ChecklistItems.Remove(checklistItem);
					}
					else
					{
						this.HandleAPIError(result.ScriptException);
					}
				}
			}
			else
			{
				this.SetMessage("Network connection required.", true);
			}
		}

		/// <summary>
		/// The required rule on the template must pass first; a failed Validate leaves its errors
		/// on the Validatable and sends nothing.
		/// </summary>
		public async Task StartNewChecklist()
		{
			this.ClearMessage();
			if (Busy)
				return;

			if (IsConnected)
			{
				if (this.SelectedChecklistTemplateItem.Validate())
				{
					Busy = true;
					// DepotId uses the chosen depot, or else the first depot, or null when there
					// are none. For example, with one depot the picker is hidden, so that single
					// depot's id is sent.
					CreateChecklistRequest request = new CreateChecklistRequest
					{
						DepotId = SelectedDepot.Value.HasValue() ? SelectedDepot.Value.Id.GetValue<byte?>() : Depots.FirstOrDefault()?.Id.GetValue<byte?>(),
						ChecklistTemplateId = this.SelectedChecklistTemplateItem.Value.Id,
						ChecklistTemplateTitle = this.SelectedChecklistTemplateItem.Value.Text,
						StartDateTime = DateTime.Now.ToDateString(Constants.DefaultDateTimeFormat)
					};
					var result = await this.applicationContext.checklistController.CreateShiftCheckList(request);

					Busy = false;
					if (result.IsSuccess)
					{
						// On success the creation panel closes and only the new id is broadcast;
						// the checklist list itself is not reloaded here.
						ShowCreateChecklist = false;
						WeakReferenceMessenger.Default.Send(new OnChecklistCreatedMessage(result.Model.ChecklistId.Value));
					}
					else
					{
						this.HandleAPIError(result.ScriptException);
					}
				}
			}
			else
			{
				this.SetMessage("Network connection required.", true);
			}
		}

		/// <summary>
		/// Replaces all three lists from the model and closes any open creation panel.
		/// </summary>
		private void Update(GeneralChecklistModel model)
		{
			this.Depots.ReplaceRange(model.Depots);
			this.ChecklistTemplates.ReplaceRange(model.ChecklistTemplates);
			this.UpdateChecklists(model.ChecklistItems);

			this.EmployeeActiveShifts = model.EmployeeActiveShifts;

			// The picker shows only with two or more depots; with one or none, StartNewChecklist
			// falls back to the first depot.
			this.ShowDepotSelection = Depots.Count > 1;

			this.ShowCreateChecklist = false;
		}

		/// <summary>
		/// Builds fresh item view models and swaps them in with one ReplaceRange.
		/// </summary>
		private void UpdateChecklists(List<ChecklistItemModel> models)
		{
			var results = new List<ChecklistItemViewModel>();
			foreach (var checklist in models)
			{
				var viewModel = new ChecklistItemViewModel();
				viewModel.Update(checklist, false, false);
				// Submitted checklists cannot be deleted; every other checklist can.
				viewModel.CanDelete = !viewModel.Submitted;

				results.Add(viewModel);
			}

			this.ChecklistItems.ReplaceRange(results);

			// Stays false for an empty list.
			this.ShowMissingChecklistReportGuide = this.ChecklistItems.Any(c => c.CanLoadMissingChecklistReport);
		}

		/// <summary>
		/// Loads the templates of the newly chosen depot; with no depot, the template list is
		/// emptied without a request.
		/// </summary>
		private async Task HandleSelectedDepotChanged()
		{
			// Captured before any await so that the check after the request can tell whether the
			// selection moved meanwhile.
			var selectedDepot = SelectedDepot.Value;
			// A template picked for the previous depot is dropped, since the template list is
			// about to change.
			SelectedChecklistTemplateItem.Value = null;
			if (selectedDepot.HasValue())
			{
				this.ClearMessage();
				// Busy is checked after the template has been cleared. A depot change during a
				// request therefore drops the template choice without reloading the list, unless
				// that request loads another depot's templates: it loads this depot's after it.
				if (Busy)
					return;

				if (IsConnected)
				{
					Busy = true;
					LinkedItem request = new LinkedItem { Id = selectedDepot.Id };
					var result = await this.applicationContext.checklistController.GeneralChecklistTemplates(request);
					if (result.IsSuccess)
					{
						this.ChecklistTemplates.ReplaceRange(result.Model);
					}
					else
					{
						this.HandleAPIError(result.ScriptException);
					}

					Busy = false;
					// Runs whether the request succeeded or failed, so the list ends up matching
					// the depot selected last.
					if (SelectedDepot.Value != selectedDepot)
						await this.HandleSelectedDepotChanged();
				}
				else
				{
					this.SetMessage("Network connection required.", true);
				}
			}
			else
			{
				ChecklistTemplates.Clear();
			}
		}

		/// <summary>
		/// Refreshes only the checklists; depots, templates and the shift count keep their current
		/// values.
		/// </summary>
		private async Task ReloadChecklistItems()
		{
			this.ClearMessage();
			if (Busy)
				return;

			if (IsConnected)
			{
				Busy = true;
				var result = await this.applicationContext.checklistController.GeneralChecklistItems();
				if (result.IsSuccess)
				{
					this.UpdateChecklists(result.Model);
				}
				else
				{
					this.HandleAPIError(result.ScriptException);
				}

				Busy = false;
			}
			else
			{
				this.SetMessage("Network connection required.", true);
			}
		}

		/// <summary>
		/// Returns the local path of the report, or an empty string on any failure; the calling
		/// commands treat empty as nothing to open. It sets Busy itself but neither checks it nor
		/// checks connectivity.
		/// </summary>
		private async Task<string> DownloadChecklistDocument(LinkedItem checklist, string documentUrl)
		{
			Busy = true;
			var fileName = Path.GetFileName(documentUrl);
			// The cache key is only the URL's file name, so two URLs ending in the same name, such
			// as a/report.pdf and b/report.pdf, share one cached file.
			var filePath = Path.Combine(FileSystem.CacheDirectory, fileName);

			//load from cache if the file exist
			if (File.Exists(filePath))
			{
				// A cached copy is returned without a server request.
				Busy = false;
				return filePath;
			}

			string downloadedFilePath = string.Empty;
			DownloadDocumentRequest request = new DownloadDocumentRequest { DocumentRecord = checklist };

			var result = await this.applicationContext.checklistController.DownloadChecklistDocument(request);
			if (result.IsSuccess)
			{
				if (result.Model != null)
				{
					try
					{
						File.WriteAllBytes(filePath, result.Model);
						downloadedFilePath = filePath;
					}
					catch (Exception ex)
					{
						// A partly written file is not left to be reused as the document.
						if (File.Exists(filePath)) File.Delete(filePath);
						this.SetMessage("Failed to save file. " + ex.Message, true);
					}
				}
				else
				{
					this.SetMessage("Invalid document. Document does not exist.", true);
				}
			}
			else
			{
				this.HandleAPIError(result.ScriptException);
			}

			Busy = false;

			return downloadedFilePath;
		}
		/// <summary>
		/// The three report commands share the same lookup and download and differ only in the
		/// final step. An unknown id, or an item that cannot download its report, is ignored
		/// silently.
		/// </summary>
		private void RegisterCommands()
		{
			// Resets the depot and template choices before showing the panel, so it never opens
			// with an earlier selection.
			this.AddChecklistCommand = new Command(() =>
			{
				this.CleanupTemplateSection();
				this.ShowCreateChecklist = true;
			});

			// Clears any required-template error left from a failed attempt before the panel is
			// hidden.
			this.CancelChecklistCommand = new Command<string>((start) =>
			{
				this.SelectedChecklistTemplateItem.ClearErrors();
				this.ShowCreateChecklist = false;
			});

			this.ReloadChecklistItemsCommand = new Command(async () =>
			{
				await this.ReloadChecklistItems();
			});

			this.ViewChecklistReportCommand = new Command<int>(async (int checklistId) =>
			{
				this.ClearMessage();
				var checklist = ChecklistItems.SingleOrDefault(c => c.ChecklistId == checklistId);
				if (checklist != null)
				{
					if (checklist.CanDownloadChecklistReport)
					{
						var filePath = await this.DownloadChecklistDocument(checklist.Checklist, checklist.ChecklistReportURL);
						if (!string.IsNullOrEmpty(filePath))
						{
							await this.OpenDocument(filePath);
						}
					}
				}
			});

			// Same as the view command, but the downloaded file is opened inside the app.
			this.OpenChecklistReportInAppCommand = new Command<int>(async (int checklistId) =>
			{
				this.ClearMessage();
				var checklist = ChecklistItems.SingleOrDefault(c => c.ChecklistId == checklistId);
				if (checklist != null)
				{
					if (checklist.CanDownloadChecklistReport)
					{
						var filePath = await this.DownloadChecklistDocument(checklist.Checklist, checklist.ChecklistReportURL);
						if (!string.IsNullOrEmpty(filePath))
						{
							await this.OpenDocumentInApp(filePath);
						}
					}
				}
			});

			// Same download, then the file is passed to SaveFile.
			this.SaveChecklistReportCommand = new Command<int>(async (int checklistId) =>
			{
				this.ClearMessage();
				var checklist = ChecklistItems.SingleOrDefault(c => c.ChecklistId == checklistId);
				if (checklist != null)
				{
					if (checklist.CanDownloadChecklistReport)
					{
						var filePath = await this.DownloadChecklistDocument(checklist.Checklist, checklist.ChecklistReportURL);
						if (!string.IsNullOrEmpty(filePath))
						{
							await this.SaveFile(filePath);
						}
					}
				}
			});
		}

		/// <summary>
		/// Only the template carries a required rule, and its error text appears when
		/// StartNewChecklist validates. The depot has no rule; its change hook drives the template
		/// reload.
		/// </summary>
		private void RegisterValidations()
		{
			this.SelectedChecklistTemplateItem = new Validatable<PhraseItemModel>();
			this.SelectedChecklistTemplateItem.ValidationRules.Add(new RequiredValidationRule<PhraseItemModel>
			{
				DataType = DataTypes.DropDownList,
				Error = "Checklist template is required."
			});


			this.SelectedDepot = new Validatable<PhraseItemModel>();
			this.SelectedDepot.OnValueChanged = async () =>
			{
				await this.HandleSelectedDepotChanged();
			};
		}

		/// <summary>
		/// Depots are cleared and then refilled with the same items, so bound views receive change
		/// notifications while the contents stay the same.
		/// </summary>
		private void CleanupTemplateSection()
		{
			// Both lists are copied first, because the lists are cleared before their contents are
			// restored.
			var depots = Depots.ToList();
			var templates = ChecklistTemplates.ToList();

			this.Depots.Clear();
			this.Depots.ReplaceRange(depots);

			// Resetting the depot empties the template list, so it comes before the restore below.
			this.SelectedDepot.Value = null;
			this.ChecklistTemplates.Clear();
			// With the picker hidden, no depot change will reload templates, so the saved ones are
			// restored. With the picker shown, the list stays empty until a depot is chosen.
			if (!this.ShowDepotSelection)
			{
				this.ChecklistTemplates.ReplaceRange(templates);
			}

			this.SelectedChecklistTemplateItem.Value = null;
		}
		#endregion
	}
}
