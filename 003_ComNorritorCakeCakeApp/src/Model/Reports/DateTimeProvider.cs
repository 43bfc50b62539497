/*
 * Supplies the current local time from DateTime.Now, through IDateTimeProvider.
 */
using System;

namespace Com.Norritor.Cake.CakeApp.Model.Reports
{
	public class DateTimeProvider : IDateTimeProvider
	{
		public DateTime GetCurrentDateTime() {
			return DateTime.Now;
		}
	}
}
