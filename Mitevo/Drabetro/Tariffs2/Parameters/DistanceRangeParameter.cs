using System;
using Mitevo.Drabetro.Tariffs2.Interfaces;

namespace Mitevo.Drabetro.Tariffs2.Parameters
{
	public class DistanceRangeParameter : IDigitRangeParameter, IParameter
	{
		public const string ParameterName = "DistanceRange";

		public Int32 From { get; set; }

		public Int32 To { get; set; }

		public Boolean IsEnabled { get; set; }

		public Boolean IsCondition
		{
			get { return true; }
		}

		public Decimal AccumulatedDistance { get; private set; }

		private DistanceRangeParameter()
		{
		}

		private DistanceRangeParameter(Int32 fromDistance, Int32 toDistance)
		{
			this.From = fromDistance;
			this.To = toDistance;
			this.IsEnabled = true;
		}

		public override String ToString()
		{
			return String.Format("{0}-{1}", From, To);
		}

		public static DistanceRangeParameter Parse(RawTariffParameter parameters)
		{
			if (!parameters.DictionaryParameters.ContainsKey(ParameterName))
			{
				return new DistanceRangeParameter();
			}

			String distanceRangeValues = parameters.DictionaryParameters[ParameterName];
			// The stored value is "from-to", e.g. "0-10"; a negative number would add a split part
			// and throw.
			String[] distanceRangeValue = distanceRangeValues.Split('-');

			if (distanceRangeValue.Length != 2)
			{
				throw new Exception(string.Format("Incorrect values {0}", ParameterName));
			}

			int fromDistance = Int32.Parse(distanceRangeValue[0]);
			int toDistance = Int32.Parse(distanceRangeValue[1]);

			return new DistanceRangeParameter(fromDistance, toDistance);
		}

		/// <summary>
		/// The range is half-open: with 0-10, a distance of 10 is outside and belongs to a range
		/// starting at 10.
		/// </summary>
		public Boolean IsInRange(Decimal distance)
		{
			return this.From <= distance && this.To > distance;
		}

		public Boolean IsMatch()
		{
			return this.IsInRange(this.AccumulatedDistance);
		}

		public Boolean FindConflict(IParameter parameter)
		{
			if (this.IsEnabled && parameter is DistanceRangeParameter)
			{
				DistanceRangeParameter distanceRangeParameter = (DistanceRangeParameter)parameter;

				// Ranges that only touch, such as 0-10 and 10-20, do not conflict, unless this
				// range is empty (from equals to).
				if (this.From != this.To)
				{
					if (this.To == distanceRangeParameter.From || distanceRangeParameter.To == this.From)
					{
						return false;
					}
				}

				// Overlap is checked from both sides so that one range lying inside the other is
				// also found.
				if (this.IsInRange(distanceRangeParameter.From) || this.IsInRange(distanceRangeParameter.To) ||
					distanceRangeParameter.IsInRange(this.From) || distanceRangeParameter.IsInRange(this.To))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The distance adds up across calls and is never reset here.
		/// </summary>
		public void AddOffsetDistance(Decimal distanse)
		{
			this.AccumulatedDistance += distanse;
		}

		public string GetDetails()
		{
			if (!this.IsEnabled)
			{
				return String.Empty;
			}

			return String.Format("Интервал растояния {0}; ", ToString());
		}
	}
}
