/*
 * Holds one job document's file name and URL for binding, and offers a command that opens that URL
 * through the MAUI Launcher. Update copies both values from a JobDocumentModel, and the command is
 * created once in the constructor.
 */
using System;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using RennoNia.Models.Shift;
using DorraNor;

namespace DorraNor.ViewModels.Shift
{
	public class JobDocumentViewModel:ViewModelBase
	{
		private string fileName;
		public string FileName { get { return fileName; } set { if (string.Equals(fileName, value, StringComparison.Ordinal)) return; fileName = value; OnPropertyChanged(nameof(FileName)); } }

		private string documentUrl;
		public string DocumentUrl { get { return documentUrl; } set { if (string.Equals(documentUrl, value, StringComparison.Ordinal)) return; documentUrl = value; OnPropertyChanged(nameof(DocumentUrl)); } }

		private ICommand downloadJobDocumentCommand;
		public ICommand DownloadJobDocumentCommand { get { return downloadJobDocumentCommand; } set { if (Equals(downloadJobDocumentCommand, value)) return; downloadJobDocumentCommand = value; OnPropertyChanged(nameof(DownloadJobDocumentCommand)); } }


		public JobDocumentViewModel()
		{
			Initialize();
		}

		public void Update(JobDocumentModel model)
		{
			FileName = model.FileName;
			DocumentUrl = model.DocumentUrl;
		}

		private void Initialize()
		{
			RegisterCommands();
		}		

		private void RegisterCommands()
		{
			DownloadJobDocumentCommand = new Command(DownloadJobDocument);
		}

		/// <summary>
		/// This is async void because the Command is built from a plain action. DocumentUrl is read
		/// when the command runs, so a later Update changes which document opens.
		/// </summary>
		private async void DownloadJobDocument()
		{
			await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(DocumentUrl);
		}
	}
}
