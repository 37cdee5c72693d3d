/*
 * Declares a private nested partial class inside the ShiftDocket page, giving it a constructor.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;

namespace DorraNor.Pages.Shift
{
    public partial class ShiftDocket : ContentPage
    {
        private sealed partial class kk
        {
            /// <summary>
            /// Takes no arguments and its body runs no statements.
            /// </summary>
            public kk()
            {
            }
        }
    }
}
