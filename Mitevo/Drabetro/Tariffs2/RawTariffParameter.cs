using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Mitevo.Drabetro.Tariffs2
{
    [Serializable]
    public class RawTariffParameter
    {
        public ServiceType ServiceType { get; private set; }

        public GroupServiceType GroupServiceType { get; private set; }

        public ParameterMeasure ParameterMeasure { get; private set; }

        public string ParameterConditions { get; private set; }

        public string ConditionsMeasure { get; private set; }

        public decimal Cost { get; private set; }

        public string[] ParametersValue { get; private set; }

        public string[] ParametersName { get; private set; }

        public Dictionary<string, string> DictionaryParameters { get; private set; }

        private RawTariffParameter()
        {
        }

        /// <summary>
        /// When both condition strings are empty, ParametersValue and ParametersName stay null and
        /// the dictionary stays empty.
        /// </summary>
        public RawTariffParameter(GroupServiceType groupServiceType, ParameterMeasure parameterMeasure, decimal cost, string parameterConditions, string conditionsMeasure)
        {
            GroupServiceType = groupServiceType;
            ParameterMeasure = parameterMeasure;
            ServiceType = ToServiceType(groupServiceType, parameterMeasure);
            Cost = cost;
            DictionaryParameters = new Dictionary<string, string>();

            ParameterConditions = parameterConditions;
            ConditionsMeasure = conditionsMeasure;
            if (string.IsNullOrEmpty(parameterConditions) && string.IsNullOrEmpty(conditionsMeasure))
            {
                return;
            }
            // Throws if only one of the two strings is null. Values and names pair up by position,
            // e.g. "5;10" with "km;min".
            ParametersValue = parameterConditions.Split(';');
            ParametersName = conditionsMeasure.Split(';');

            if (ParametersValue.Length != ParametersName.Length)
            {
                throw new Exception("conditionsMeasure.Length != parameterConditions.Length");
            }

            if (ParametersValue.Any(string.IsNullOrEmpty))
            {
                throw new Exception("ParameterValue can not be empty");
            }

            if (ParametersName.Any(string.IsNullOrEmpty))
            {
                throw new Exception("ParameterName can not be empty");
            }

            for (int i = 0; i < ParametersName.Length; i++)
            {
                // A repeated name throws in Dictionary.Add.
                DictionaryParameters.Add(ParametersName[i], ParametersValue[i]);
            }

        }

        /// <summary>
        /// Only the listed type-and-unit pairs are known; every other pair maps to Unknown without
        /// throwing.
        /// </summary>
        private static ServiceType ToServiceType(GroupServiceType type, ParameterMeasure measure)
        {
            if (type == GroupServiceType.MinimalCost && measure == ParameterMeasure.None) return ServiceType.MinimalCostTravel;

            if (type == GroupServiceType.MinimalCostRent && measure == ParameterMeasure.None) return ServiceType.MinimalCostRent;

            if (type == GroupServiceType.MainCost && measure == ParameterMeasure.Min) return ServiceType.MinuteTravel;

            if (type == GroupServiceType.MainCost && measure == ParameterMeasure.Km) return ServiceType.TravelDistance;

            if (type == GroupServiceType.MainCost && measure == ParameterMeasure.OneTimeCost) return ServiceType.OneTimeCost;

            if (type == GroupServiceType.MainCost && measure == ParameterMeasure.Hour) return ServiceType.HourTravel;

            if (type == GroupServiceType.Waiting && measure == ParameterMeasure.Min) return ServiceType.MinuteWaiting;

            if (type == GroupServiceType.RoundCost && measure == ParameterMeasure.None) return ServiceType.RoundCost;

            if (type == GroupServiceType.RoundCost && measure == ParameterMeasure.Hour) return ServiceType.RoundHours;

            if (type == GroupServiceType.RateAllowance && measure == ParameterMeasure.Rate) return ServiceType.RateAllowance;

            if (type == GroupServiceType.RateAllowance && measure == ParameterMeasure.ReturnTravelDiscount) return ServiceType.ReturnTravelDiscount;

            return ServiceType.Unknown;
        }

        public static RawTariffParameter Parse(string pricingType, decimal cost, string parameterMeasure, string parameterConditions, string conditionsMeasure)
        {
            // Case-insensitive; an unknown name throws ArgumentException.
            GroupServiceType gsd = (GroupServiceType)Enum.Parse(typeof(GroupServiceType), pricingType, true);
            ParameterMeasure pm = (ParameterMeasure)Enum.Parse(typeof(ParameterMeasure), parameterMeasure, true);
            return new RawTariffParameter(gsd, pm, cost, parameterConditions, conditionsMeasure);
        }

        /// <summary>
        /// Record format: "Group|Cost|Measure[|Conditions|ConditionsMeasure]", with records joined
        /// by "/". All spaces and line breaks are removed first.
        /// </summary>
        public static RawTariffParameter[] GetTariffParameters(string stringRecordTariff)
        {
            var txt = stringRecordTariff.Replace(" ", "").Replace("\n", "").Replace("\r", "");
            var listOfTariffParams = txt.Split('/');
            var result = new List<RawTariffParameter>();
            foreach (var stringTariffParam in listOfTariffParams)
            {
                var tariffParam = stringTariffParam.Split('|');

                var conditionName = string.Empty;
                var conditionValue = string.Empty;

                // Conditions are read only when both of their parts are there.
                if (tariffParam.Length > 4)
                {
                    // Position 3 feeds parameterConditions and position 4 feeds conditionsMeasure,
                    // the order that GetStringRecordTariff writes.
                    conditionName = tariffParam[3];
                    conditionValue = tariffParam[4];
                }

                result.Add(RawTariffParameter.Parse(tariffParam[0], Parse(tariffParam[1]), tariffParam[2], conditionName, conditionValue));
            }

            return result.ToArray();
        }

        public static string GetStringRecordTariff(IEnumerable<RawTariffParameter> parameters)
        {
            var result = new List<string>();

            foreach (RawTariffParameter parameter in parameters)
            {
                // Cost is written with two decimals and a ru-RU comma, e.g. 12.5 becomes "12,50";
                // Parse reads it back. Empty conditions still write "||".
                result.Add(string.Format("{0}|{1}|{2}|{3}|{4}", parameter.GroupServiceType.ToString(), parameter.Cost.ToString("F2", GetNumberFormatInfo()), parameter.ParameterMeasure, parameter.ParameterConditions, parameter.ConditionsMeasure));
            }

            return string.Join("/", result.ToArray());
        }

        private static NumberFormatInfo GetNumberFormatInfo()
        {
            var cultureInfo = new CultureInfo("ru-RU", false);
            return cultureInfo.NumberFormat;
        }

        private static decimal Parse(string text)
        {
            // A dot is changed to a comma to suit ru-RU, so "12.50" and "12,50" both read as 12.5.
            // A minus sign throws, and empty text gives 0.
            if (!string.IsNullOrEmpty(text))
                return Decimal.Parse(text.Replace('.',','), NumberStyles.AllowDecimalPoint, GetNumberFormatInfo());
            return new decimal();
        }
    }

}
