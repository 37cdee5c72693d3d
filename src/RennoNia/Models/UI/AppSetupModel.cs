using System.Collections.Generic;

namespace RennoNia.Models.UI
{
    /// <summary>
    /// The company's app setup: which menu items show, the theme colour, the title and the labels
    /// it uses in place of the default words.
    /// </summary>
    public class AppSetupModel
    {
        public string AppTitle { get; set; }
        /// <summary>
        /// Hex colour such as "#2196F3".
        /// </summary>
        public string AppThemeColour { get; set; }
        public bool ShowNonShiftChecklistTab { get; set; }
        public bool GeneralDocuments { get; set; }
        public bool DocumentWallet { get; set; }
        public bool EmployeeAvailabilitySetup { get; set; }
        public bool PastShifts { get; set; }
        public bool WorkTimeHistory { get; set; }
        public bool ShowAppLeaveRequest { get; set; }
        /// <summary>
        /// Keyed by SystemLabelKeys and ShiftRoleTypes values.
        /// </summary>
        public List<DisplayLabelItem> DisplayLabels { get; set; }
    }

    public class DisplayLabelItem
    {
        public string Key { get; set; }
        public string Label { get; set; }
        public string PluralLabel { get; set; }
    }
}
