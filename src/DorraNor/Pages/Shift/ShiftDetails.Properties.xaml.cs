using System.Timers;
using RennoNia.Models;
using RennoNia.Models.Shift;
using TimeZoneConverter;
using NodaTime;
using DorraNor.Services;
using Microsoft.Maui.Controls;
using Color = Microsoft.Maui.Graphics.Color;
using Process = System.Diagnostics.Process;
using SkiaSharp;
using CommunityToolkit.Maui.Core;

namespace DorraNor.Pages.Shift;

[QueryProperty(nameof(ShiftId), "shiftId")]
[QueryProperty(nameof(ShiftEmployeeId), "shiftEmployeeId")]
[QueryProperty(nameof(ReadOnly), "readOnly")]
public partial class ShiftDetails : ContentPage
{
    #region Properties

    #region Setup

    #endregion

    #region Variables

    #endregion

    #endregion

    #region Properties Implementation

    #region Setup

    #endregion

    #region Variables

    #endregion

    #endregion
}
