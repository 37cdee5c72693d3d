/*
 * Holds an employee's weekly availability as a list of entries. Each entry ties a linked record to
 * a weekday number and its display name, with separate day and night availability flags and an
 * optional warning text.
 */
using System.Collections.Generic;

namespace RennoNia.Models.Employee.Availability
{
    public class EmployeeAvailabilityListModel
    {
        public List<EmployeeAvailabilityModel> Availabilities { get; set; }
    }

    public class EmployeeAvailabilityModel
    {
        public Core.LinkedItem EmployeeAvailability { get; set; }

        /// <summary>
        /// 1=Monday, 7 = Sunday
        /// </summary>
        public byte WeekDay { get; set; }
        public string WeekDayName { get; set; }
        public bool AvailableDay { get; set; }
        public bool AvailableNight { get; set; }
        public string AvailabilityWarning { get; set; }
    }
}
