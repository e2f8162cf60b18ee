using System;
using System.Collections.Generic;
using System.Linq;
using SyteZa.DORLELIO.Common;
using Mitevo.Drabetro.Tariffs2.Interfaces;
using Mitevo.Drabetro.Tariffs2.Mutex;
using Mitevo.Drabetro.Tariffs2.MutexParameters;
using Mitevo.Drabetro.Tariffs2.Parameters;

namespace Mitevo.Drabetro.Tariffs2.ServiceTypes
{
	public class MinuteWaiting : ICostService, IServiceConditions
	{
		private MinutesParameter m_freeMinutes;

		[PropertyEditor(PropertyEditor.Properties.FreeMinutes)]
		public MinutesParameter FreeMinutes
		{
			get
			{
				return this.m_freeMinutes;
			}

			private set
			{
				this.m_freeMinutes = value;

				if (this.m_freeMinutes != null)
				{
					this.m_freeMinutes.IsCondition = false;
				}
			}
		}

		private MinuteWaiting()
		{
		}

		public MinuteWaiting(RawTariffParameter parameter)
		{
			this.Cost = parameter.Cost;

			this.FreeMinutes = MinutesParameter.Parse(parameter);
			this.TimeRange = TimeRangeParameter.Parse(parameter);
			this.MutexGeoParameter = new MutexGeoParameter(GeoPointParameter.Parse(parameter), GeozoneParameter.Parse(parameter));
			this.MutexCalendarParameter = new MutexCalendarParameter(HolidayParameter.Parse(parameter), DayOfWeekParameter.Parse(parameter));
			this.TariffParameter = parameter;
		}

		public bool FindConflict(IEnumerable<ICostService> services)
		{
			// Only other waiting charges with the same set of enabled condition groups (time, geo,
			// calendar) are compared.
			IEnumerable<ICostService> minuteWaitingServices = services.Where(service => service is MinuteWaiting
				&& service != this
				&& ((MinuteWaiting)service).TimeRange.IsEnabled == this.TimeRange.IsEnabled
				&& ((MinuteWaiting)service).MutexGeoParameter.IsEnabled == this.MutexGeoParameter.IsEnabled
				&& ((MinuteWaiting)service).MutexCalendarParameter.IsEnabled == this.MutexCalendarParameter.IsEnabled);

			foreach (MinuteWaiting service in minuteWaitingServices)
			{
				// Two charges with no conditions at all always conflict, since both would apply
				// everywhere.
				if (service.CountEnabledParameters == 0 && this.CountEnabledParameters == 0)
				{
					return true;
				}

				int countConflictParameters = 0;

				if (this.TimeRange.FindConflict(service.TimeRange))
				{
					countConflictParameters++;
				}

				if (this.MutexGeoParameter.FindConflict(service.MutexGeoParameter))
				{
					countConflictParameters++;
				}

				if (this.MutexCalendarParameter.FindConflict(service.MutexCalendarParameter))
				{
					countConflictParameters++;
				}

				// A conflict needs every enabled group of this charge to overlap; e.g. time and
				// calendar enabled and both overlapping gives 2 of 2.
				if (countConflictParameters == this.CountEnabledParameters)
				{
					return true;
				}
			}

			return false;
		}

		public void UpdateCacheCountMatches(DateTime currentTime, LatLong driverPosition, Func<int, ConditionsUseGeozone, LatLong, bool> funcMatch, GeoPointParameter transferGeoPoint)
		{
			this.CacheCountMatches = this.CheckMatches(currentTime, driverPosition, funcMatch, transferGeoPoint);
		}

		private int CheckMatches(DateTime currentTime, LatLong driverPosition, Func<int, ConditionsUseGeozone, LatLong, bool> funcMatch, GeoPointParameter transferGeoPoint)
		{
			// A charge with no conditions returns -1 so it stays a fallback: not filtered as a
			// failure, yet ranked below any charge with a real match.
			if (!this.TimeRange.IsEnabled &&
				!this.MutexCalendarParameter.IsEnabled &&
				!this.MutexGeoParameter.IsEnabled)
			{
				return -1;
			}

			int countMatches = 0;

			// Each enabled condition must hold or the result is 0; each one that holds adds 1, so
			// more specific charges score higher.
			if (this.TimeRange.IsEnabled)
			{
				if (!this.TimeRange.IsInRange(currentTime))
				{
					return 0;
				}

				countMatches++;
			}

			if (this.MutexCalendarParameter.HolidayParameter.IsEnabled)
			{
				if (!this.MutexCalendarParameter.HolidayParameter.IsMatch(currentTime))
				{
					return 0;
				}

				countMatches++;
			}

			if (this.MutexCalendarParameter.DayOfWeekParameter.IsEnabled)
			{
				if (!this.MutexCalendarParameter.DayOfWeekParameter.IsMatch(currentTime))
				{
					return 0;
				}

				countMatches++;
			}

			if (this.MutexGeoParameter.GeozoneParameter.IsEnabled)
			{
				if (!this.MutexGeoParameter.GeozoneParameter.IsMatch(driverPosition, funcMatch))
				{
					return 0;
				}

				countMatches++;
			}

			// The transfer point is counted only when one is given; the collection has already
			// filtered on it.
			if (this.MutexGeoParameter.GeoPointParameter.IsEnabled && transferGeoPoint != null)
			{
				if (!this.MutexGeoParameter.GeoPointParameter.IsMatch(transferGeoPoint))
				{
					return 0;
				}

				countMatches++;
			}

			return countMatches;
		}

		public string GetDetails()
		{
			// The free-minutes prefix is added only when its details are not empty.
			string freeMinutesInfo = this.FreeMinutes.GetDetails() != String.Empty ? "Бесплатно " + this.FreeMinutes.GetDetails() : String.Empty;
			return String.Format("Стоимость ожидания {0}Руб/Мин; {1}{2}{3}{4}", (int)this.Cost, freeMinutesInfo, this.TimeRange.GetDetails(), this.MutexCalendarParameter.GetDetails(), this.MutexGeoParameter.GetDetails());
		}

		[PropertyEditor(PropertyEditor.Properties.TimeRange)]
		public TimeRangeParameter TimeRange { get; private set; }

		[PropertyEditor(PropertyEditor.Properties.MutexGeoParameter)]
		public MutexGeoParameter MutexGeoParameter { get; protected set; }

		[PropertyEditor(PropertyEditor.Properties.MutexCalendarParameter)]
		public MutexCalendarParameter MutexCalendarParameter { get; protected set; }

		public int CostDecimalCount
		{
			get { return 0; }
		}

		[PropertyEditor(PropertyEditor.Properties.Cost)]
		public decimal Cost { get; set; }

		public GroupServiceType GroupServiceType
		{
			get { return GroupServiceType.Waiting; }
		}

		public ParameterMeasure ParameterMeasure
		{
			get { return ParameterMeasure.Minutes; }
		}

		public string ParameterConditions
		{
			get
			{
				var resultConditions = new List<string>();

				if (FreeMinutes.IsEnabled)
				{
					resultConditions.Add(FreeMinutes.ToString());
				}

				if (TimeRange.IsEnabled)
				{
					resultConditions.Add(TimeRange.ToString());
				}

				if (MutexGeoParameter.IsEnabled)
				{
					resultConditions.Add(MutexGeoParameter.ToString());
				}

				if (MutexCalendarParameter.IsEnabled)
				{
					resultConditions.Add(MutexCalendarParameter.ToString());
				}

				return String.Join(";", resultConditions.ToArray());
			}
		}

		public string ConditionsMeasure
		{
			get
			{
				var resultConditions = new List<string>();

				if (FreeMinutes.IsEnabled)
				{
					resultConditions.Add("Minutes");
				}

				if (TimeRange.IsEnabled)
				{
					resultConditions.Add("TimeRange");
				}

				if (MutexGeoParameter.IsEnabled)
				{
					resultConditions.Add(MutexGeoParameter.ParameterName);
				}

				if (MutexCalendarParameter.IsEnabled)
				{
					resultConditions.Add(MutexCalendarParameter.ParameterName);
				}

				return String.Join(";", resultConditions.ToArray());
			}
		}

		/// <summary>
		/// Free minutes are not counted here; they are not a condition, and the FreeMinutes setter
		/// marks them so.
		/// </summary>
		public int CountEnabledParameters
		{
			get
			{
				int countConditions = 0;

				if (TimeRange.IsEnabled)
				{
					countConditions++;
				}

				if (MutexGeoParameter.IsEnabled)
				{
					countConditions++;
				}

				if (MutexCalendarParameter.IsEnabled)
				{
					countConditions++;
				}

				return countConditions;
			}
		}

		public IServiceCollection ParentCollection { get; set; }

		public object UiEditor { get; set; }

		public bool IsNewValie { get; set; }

		public int CacheCountMatches { get; private set; }

		public RawTariffParameter TariffParameter { get; private set; }
	}
}
