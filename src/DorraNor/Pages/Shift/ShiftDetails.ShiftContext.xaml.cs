/*
 * Declares a nested, sealed context type inside the shift details page, with an empty constructor.
 */
using Microsoft.Maui.Controls;
using NodaTime;
using DorraNor.Models;

namespace DorraNor.Pages.Shift;

public partial class ShiftDetails : ContentPage
{
    private sealed partial class ShiftContext
    {
        /// <summary>
        /// Takes no arguments and runs no setup steps of its own.
        /// </summary>
        public ShiftContext()
        {
        }
    }
}
