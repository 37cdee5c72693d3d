/*
 * Holds one vehicle from a shift's details as bindable properties, which Update fills from a
 * ShiftVehicleModel. Setters raise change notification only when the value differs.
 */
using System;
using RennoNia.Models.Core;
using RennoNia.Models.Shift;

namespace DorraNor.ViewModels.Shift
{
	/// <summary>
	/// One vehicle assigned to a shift, with its driver.
	/// </summary>
	public class ShiftVehicleViewModel:ViewModelBase
	{
		private string vehicleType;
		public string VehicleType { get { return vehicleType; } set { if (string.Equals(vehicleType, value, StringComparison.Ordinal)) return; vehicleType = value; OnPropertyChanged(nameof(VehicleType)); } }

		private string rego;
		public string Rego { get { return rego; } set { if (string.Equals(rego, value, StringComparison.Ordinal)) return; rego = value; OnPropertyChanged(nameof(Rego)); } }

		private bool roofMountedArrowBoard;
		public bool RoofMountedArrowBoard { get { return roofMountedArrowBoard; } set { if (Equals(roofMountedArrowBoard, value)) return; roofMountedArrowBoard = value; OnPropertyChanged(nameof(RoofMountedArrowBoard)); } }

		/// <summary>
		/// Compared with Equals, so a different LinkedItem instance counts as a change unless
		/// LinkedItem defines its own equality.
		/// </summary>
		private LinkedItem driverEmployee;
		public LinkedItem DriverEmployee { get { return driverEmployee; } set { if (Equals(driverEmployee, value)) return; driverEmployee = value; OnPropertyChanged(nameof(DriverEmployee)); } }

		private bool driverEmployeeConfirmed;
		public bool DriverEmployeeConfirmed { get { return driverEmployeeConfirmed; } set { if (Equals(driverEmployeeConfirmed, value)) return; driverEmployeeConfirmed = value; OnPropertyChanged(nameof(DriverEmployeeConfirmed)); } }

		private bool driverEmployeeNoShow;
		public bool DriverEmployeeNoShow { get { return driverEmployeeNoShow; } set { if (Equals(driverEmployeeNoShow, value)) return; driverEmployeeNoShow = value; OnPropertyChanged(nameof(DriverEmployeeNoShow)); } }

		public ShiftVehicleViewModel()
		{
		}

		/// <summary>
		/// Overwrites every property, so reusing the view model for another vehicle leaves none of
		/// the old vehicle's values.
		/// </summary>
		public void Update(ShiftVehicleModel model)
		{
			// The model's Type is exposed under the name VehicleType.
			VehicleType = model.Type;
			Rego = model.Rego;
			RoofMountedArrowBoard = model.RoofMountedArrowBoard;
			DriverEmployee = model.DriverEmployee;
			DriverEmployeeConfirmed = model.DriverEmployeeConfirmed;
			DriverEmployeeNoShow = model.DriverEmployeeNoShow;
		}
	}
}
