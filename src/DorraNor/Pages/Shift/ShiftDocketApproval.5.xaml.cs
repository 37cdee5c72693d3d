using Microsoft.Maui.Controls;

namespace DorraNor.Pages.Shift
{
    [QueryProperty("ShiftDocketId", "shiftDocketId")]
    [QueryProperty("ReadOnly", "readOnly")]
    [QueryProperty("IgnoreIncompleteChecklists", "iic")]
    public partial class ShiftDocketApproval : ContentPage
    {
        /// <summary>
        /// Query parameters shiftDocketId, readOnly and iic are applied to matching properties
        /// after construction.
        /// </summary>
        public ShiftDocketApproval()
        {
            InitializeComponent();
        }
    }
}
