using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RaltaRo.ListContent
{
    /// <summary>A month of the planner.</summary>
    public class Month
    {
        public int Year { get; }
        public int MonthOfYear { get; }

        /// <summary>
        /// month must be 1 to 12; other values are kept here but make Days throw. February 2024
        /// gives 29 days.
        /// </summary>
        public Month(int year, int month)
        {
            Year = year;
            MonthOfYear = month;
        }

        /// <summary>Every date of the month, from the first.</summary>
        public IEnumerable<DateTime> Days => Enumerable.Range(1, DateTime.DaysInMonth(Year, MonthOfYear)).Select(day => new DateTime(Year, MonthOfYear, day));

        /// <summary>
        /// Wraps the year: January 2024 gives December 2023, December 2024 gives January 2025.
        /// </summary>
        public Month PreviousMonth => MonthOfYear == 1 ? new(Year - 1, 12) : new(Year, MonthOfYear - 1);
        public Month NextMonth => MonthOfYear == 12 ? new(Year + 1, 1) : new(Year, MonthOfYear + 1);

        /// <summary>
        /// Allows var (year, month) = someMonth;.
        /// </summary>
        public void Deconstruct(out int year, out int month)
        {
            year = Year;
            month = MonthOfYear;
        }

        /// <summary>The header: the month's name and the year.</summary>
        public override string ToString()
        {
            return CultureInfo.CurrentUICulture.DateTimeFormat.GetMonthName(MonthOfYear) + " " + Year;
        }
    }
}
