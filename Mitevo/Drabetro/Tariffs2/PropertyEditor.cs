using System;

namespace Mitevo.Drabetro.Tariffs2
{
	/// <summary>
	/// Attribute placed on service properties to choose the dispatcher editor column and its
	/// caption.
	/// </summary>
	public class PropertyEditor : Attribute
	{
		#region Enum

		public enum Properties
		{
			Cost,
			TimeRange,
			FreeMinutes,
			CostRange,
			SpeedRange,
			IncludedDistance,
			IncludedMinutes,
			Holiday,
			DayOfWeek,
			Rate,
			Geozone,
			GeoPoint,
			MutexGeoParameter,
			MutexCalendarParameter,
			DistanceRange,
			ClientInCar,
			Value,
			IncludedHours
		};

		#endregion

		#region Properties

		/// <summary>
		/// Each enum value maps to a fixed Russian caption; an unlisted value yields an empty
		/// string.
		/// </summary>
		public string HeaderText
		{
			get
			{
				switch (Property)
				{
					case Properties.Cost:
						return "Руб.";
					case Properties.TimeRange:
						return "Интервал времени";
					case Properties.FreeMinutes:
						return "Бесплатные минуты";
					case Properties.CostRange:
						return "Интервал";
					case Properties.SpeedRange:
						return "Интервал скорости";
					case Properties.IncludedDistance:
						return "Км. включено";
					case Properties.IncludedMinutes:
						return "Мин. включено";
					case Properties.Holiday:
						return "Праздник";
					case Properties.DayOfWeek:
						return "День недели";
					case Properties.Rate:
						return "Коэффицент";
					case Properties.Geozone:
						return "Геозона";
					case Properties.GeoPoint:
						return "Геоточка";
					case Properties.MutexGeoParameter:
						return "Геообъект";
					case Properties.MutexCalendarParameter:
						return "Календарь";
					case Properties.DistanceRange:
						return "Интервал расстояния";
					case Properties.ClientInCar:
						return "Клиент в машине";
					case Properties.Value:
						return "Значение";
					case Properties.IncludedHours:
						return "Часов включено";

					default:
						return "";
				}
			}
		}
		public Properties Property { get; private set; }

		#endregion

		#region ctor

		public PropertyEditor(Properties properties)
		{
			Property = properties;
		}
		#endregion
	}
}
