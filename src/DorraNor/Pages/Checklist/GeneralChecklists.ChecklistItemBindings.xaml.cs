/*
 * Compiled bindings for GeneralChecklists, each reading one property of ChecklistItemViewModel.
 * BindingBase.Create takes a static lambda in place of a string path, so a renamed or missing
 * property fails at build time and not silently at run time. Each method builds and returns a new
 * binding on every call, so no element shares a binding object with another.
 */
using Microsoft.Maui.Controls;
using DorraNor.ViewModels.Checklist;

namespace DorraNor.Pages.Checklist;

public partial class GeneralChecklists : ContentPage
{
	internal static class ChecklistItemBindings
	{
		internal static BindingBase ChecklistTemplateTitle() =>
			BindingBase.Create(static (ChecklistItemViewModel item) => item.ChecklistTemplateTitle);

		internal static BindingBase StartDateTime() =>
			BindingBase.Create(static (ChecklistItemViewModel item) => item.StartDateTime);

		internal static BindingBase Submitted() =>
			BindingBase.Create(static (ChecklistItemViewModel item) => item.Submitted);

		internal static BindingBase CanEdit() =>
			BindingBase.Create(static (ChecklistItemViewModel item) => item.CanEdit);

		internal static BindingBase CanDelete() =>
			BindingBase.Create(static (ChecklistItemViewModel item) => item.CanDelete);

		internal static BindingBase CanLoadMissingChecklistReport() =>
			BindingBase.Create(static (ChecklistItemViewModel item) => item.CanLoadMissingChecklistReport);

		internal static BindingBase CanDownloadChecklistReport() =>
			BindingBase.Create(static (ChecklistItemViewModel item) => item.CanDownloadChecklistReport);

		internal static BindingBase ChecklistId() =>
			BindingBase.Create(static (ChecklistItemViewModel item) => item.ChecklistId);
	}
}
