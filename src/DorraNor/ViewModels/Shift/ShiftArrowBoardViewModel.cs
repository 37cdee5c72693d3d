/*
 * Wraps a ShiftArrowBoardModel's id and ArrowBoard text in change-notifying properties. Update
 * copies both values, and change events are raised only for values that differ from the current
 * ones.
 */
using System;
using Microsoft.Maui.Controls;
using RennoNia.Models.Shift;
using DorraNor;

namespace DorraNor.ViewModels.Shift
{
	public class ShiftArrowBoardViewModel:ViewModelBase
	{
		private int shiftArrowBoardId;
		public int ShiftArrowBoardId { get { return shiftArrowBoardId; } set { if (shiftArrowBoardId == value) return; shiftArrowBoardId = value; OnPropertyChanged(nameof(ShiftArrowBoardId)); } }

		private string arrowBoard;
		public string ArrowBoard { get { return arrowBoard; } set { if (string.Equals(arrowBoard, value, StringComparison.Ordinal)) return; arrowBoard = value; OnPropertyChanged(nameof(ArrowBoard)); } }

		public ShiftArrowBoardViewModel()
		{
		}

		public void Update(ShiftArrowBoardModel model)
		{
			ShiftArrowBoardId = model.ShiftArrowBoardId;
			ArrowBoard = model.ArrowBoard;
		}
	}
}
