using SyteZa.DORLELIO.Common;
using Mitevo.Drabetro.Tariffs2.Parameters;
using Mitevo.Drabetro.Tariffs2.ServiceCollections;
using Mitevo.Drabetro.Tariffs2.Taximeter;

namespace Mitevo.Drabetro.Tariffs2.ServiceTypes
{
	/// <summary>
	/// A main cost service measured by travelled distance; all parsing and matching come from the
	/// base class.
	/// </summary>
	public class TravelDistance : MainCostBase
	{
		#region Constructor

		/// <summary>
		/// Kept private so instances are built only from a raw tariff parameter.
		/// </summary>
		private TravelDistance() { }
		public TravelDistance(RawTariffParameter parameter)
			: base(parameter)
		{
		}


		#endregion

		#region Props

		public override ParameterMeasure ParameterMeasure { get { return ParameterMeasure.TravelDistance; } }

		#endregion
	}
}
