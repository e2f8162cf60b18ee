using System;
using Mitevo.Drabetro.Tariffs2.Interfaces;

namespace Mitevo.Drabetro.Tariffs2.Parameters
{
	public class HolidayParameter : IParameter
	{
		public const String ParameterName = "Holiday";

		public Int32 Day { get; set; }

		public Int32 Month { get; set; }

		public Boolean IsEnabled { get; set; }

		public Boolean IsCondition
		{
			get { return true; }
		}

		/// <summary>
		/// A rule without a holiday gets a disabled parameter dated 1.1, so its fields are never
		/// unset.
		/// </summary>
		private HolidayParameter()
		{
			this.Day = 1;
			this.Month = 1;
		}

		private HolidayParameter(Int32 day, Int32 month)
		{
			this.Day = day;
			this.Month = month;
			this.IsEnabled = true;
		}

		public override String ToString()
		{
			return String.Format("{0}.{1}", this.Day, this.Month);
		}

		public static HolidayParameter Parse(RawTariffParameter parameters)
		{
			if (!parameters.DictionaryParameters.ContainsKey(ParameterName))
			{
				return new HolidayParameter();
			}

			String holidayValue = parameters.DictionaryParameters[ParameterName];
			// The stored value is "day.month", e.g. "9.5" gives day 9, month 5; any other number
			// of parts throws.
			String[] holidayValues = holidayValue.Split('.');

			if (holidayValues.Length != 2)
			{
				throw new Exception(String.Format("Incorrect values {0}", ParameterName));
			}

			int day = Int32.Parse(holidayValues[0]);
			int month = Int32.Parse(holidayValues[1]);
			return new HolidayParameter(day, month);
		}

		/// <summary>
		/// The year is ignored, so the rule matches that date every year.
		/// </summary>
		public Boolean IsMatch(DateTime currentDate)
		{
			return currentDate.Day == this.Day && currentDate.Month == this.Month;
		}

		public Boolean FindConflict(IParameter parameter)
		{
			if (this.IsEnabled && parameter is HolidayParameter)
			{
				HolidayParameter holidayParameter = (HolidayParameter)parameter;

				// Conflict only on the same day and month, and only when this side is enabled.
				if (holidayParameter.Day == this.Day && holidayParameter.Month == this.Month)
				{
					return true;
				}
			}

			return false;
		}

		public string GetDetails()
		{
			if (!this.IsEnabled)
			{
				return String.Empty;
			}

			return String.Format("Праздник {0}; ", this);
		}
	}
}
