/*
 * Carries a saved flag together with a checklist entry model.
 */
using RennoNia.Models.Checklist;

namespace DorraNor.ViewModels.Checklist
{
	public class SaveChecklistResult
	{
        public bool Saved { get; set; }
        public ChecklistEntryModel Model { get; set; }
    }
}
