using SyteZa.DORLELIO.Common;
using SyteZa.MiteVo.GeoUtils;
using Mitevo.Common.Diagnostics;
using Mitevo.Drabetro.Tariffs2.Interfaces;
using Mitevo.Drabetro.Tariffs2.Parameters;
using Mitevo.Drabetro.Tariffs2.Taximeter;
using System.Collections.Generic;
using System.Linq;

namespace Mitevo.Drabetro.Tariffs2.ServiceTypes
{
	/// <summary>
	/// Класс служит для хранения параметров "Округление часов"
	/// </summary>
	public class RoundHours
		: ICostService
	{
		#region Propertyes

		/// <summary>
		/// Интервал стоимости
		/// </summary>
		[PropertyEditor(PropertyEditor.Properties.CostRange)]
		public CostRangeParameter CostRange { get; private set; }

		/// <summary>
		/// Стоимость услуги в зависимости от того какие ограничения пользователь выбрал, стоимость меняется
		/// </summary>
		[PropertyEditor(PropertyEditor.Properties.Value)]
		public decimal Cost { get; set; }

		/// <summary>
		/// Кол-во знаков после запятой
		/// </summary>
		public int CostDecimalCount { get { return 0; } }

		/// <summary>
		/// Группа услуги
		/// </summary>
		public GroupServiceType GroupServiceType { get { return GroupServiceType.Value; } }

		/// <summary>
		/// Еденица измерения 
		/// </summary>
		public ParameterMeasure ParameterMeasure { get { return ParameterMeasure.RoundHours; } }

		/// <summary>
		/// Lists the enabled conditions as text joined by ";", empty when none is enabled.
		/// </summary>
		public string ParameterConditions
		{
			get
			{
				List<string> parameters = new List<string>();
				if (CostRange.IsEnabled)
					parameters.Add(CostRange.ToString());
			
				return string.Join(";", parameters.ToArray());
			}
		}

		public string ConditionsMeasure
		{
			get
			{
				List<string> parameters = new List<string>();
				if (CostRange.IsEnabled) parameters.Add("CostRange");

				return string.Join(";", parameters.ToArray());
			}
		}

		#endregion

		#region Members

		/// <summary>
		/// Кол-во включеных в условие услуги параметров
		/// </summary>
		private int CountEnabledParameters
		{
			get 
			{
				int countEnabledParameters = 0;
				if (CostRange.IsEnabled) countEnabledParameters++;
				
				return countEnabledParameters;
			}
		}


		public IServiceCollection ParentCollection { get; set; }

		public object UiEditor { get; set; }
		
		#endregion

		#region Constructor

		private RoundHours() { }
		public RoundHours(RawTariffParameter parameter)
		{
			Cost = parameter.Cost;
			CostRange = CostRangeParameter.Parse(parameter);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Поиск конфликта в параметрах с списком текущих услуг
		/// </summary>
		/// <param name="services">Текущий список услуг</param>
		/// <returns></returns>
		public bool FindConflict(IEnumerable<ICostService> services)
		{
			// Only other rounding rules with the same CostRange enabled state are compared.
			var otherRules = services.Where(service => service is RoundHours && service != this && ((RoundHours)service).CostRange.IsEnabled == CostRange.IsEnabled);

			foreach (RoundHours otherRule in otherRules)
			{
				// Two rules with no enabled conditions always conflict, since both apply
				// everywhere.
				if (otherRule.CountEnabledParameters == 0 && CountEnabledParameters == 0)
					return true;

				int matchCounter = 0;
				if (CostRange.FindConflict(otherRule.CostRange)) matchCounter++;

				// A conflict needs every enabled condition of this rule to overlap the other's.
				if (matchCounter == CountEnabledParameters)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns -1 when no range restricts the rule, 0 when the cost falls outside it and 1 when
		/// inside.
		/// </summary>
		public int CheckMatches(int currentCost)
		{
			if (!CostRange.IsEnabled)
				return -1;

			if (!CostRange.IsInRange(currentCost))
				return 0;

			return 1;
		}

		#endregion
	}
}
