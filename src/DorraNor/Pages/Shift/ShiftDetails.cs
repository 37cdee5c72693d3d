using System.Timers;
using RennoNia.Models;
using RennoNia.Models.Assignment;
using RennoNia.Models.Equipment;
using RennoNia.Models.Shift;
using RennoNia.Shared;
using DorraNor.Pages.Equipment;
using TimeZoneConverter;
using NodaTime;
using DorraNor.Data;
using DorraNor.Services;
using DorraNor.Pages.Conflict;
using Microsoft.Maui.Controls;
using ApplicationPage = DorraNor.Pages.ApplicationPage;
using ApplicationResourceDictionary = DorraNor.Resources.ApplicationResourceDictionary;
using MauiMessaging = Microsoft.Maui.Messaging;
using Color = Microsoft.Maui.Graphics.Color;
using Process = System.Diagnostics.Process;
using SkiaSharp;
using CommunityToolkit.Maui.Core;
using static RennoNia.Shared.Constants;
using static Shared.IntString;
using static Shared.ModelData;

namespace DorraNor.Pages.Shift;

[QueryProperty(nameof(ShiftId), "shiftId")]
[QueryProperty(nameof(ShiftEmployeeId), "shiftEmployeeId")]
[QueryProperty(nameof(ReadOnly), "readOnly")]
public partial class ShiftDetails : ContentPage
{
    #region Properies

    #region Setup

    #endregion

    #region Variables

    #endregion

    #endregion

    #region Properies Implementation

    #region Setup

    #endregion

    #region Variables

    #endregion

    #endregion
}
