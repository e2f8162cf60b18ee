using System.Globalization;
using Mitevo.Drabetro.Tariffs2.Interfaces;

namespace Mitevo.Drabetro.Tariffs2.Parameters
{
    public class ClientInCarParameter : IParameter
    {
        public const string ParameterName = "ClientInCar";        
        /// <summary>
        /// Пассажир в машине или нет
        /// </summary>
        public bool ClientInCar { get; set; }        
        /// <summary>
        /// Включен или нет параметр
        /// </summary>
        public bool IsEnabled { get; set; }

        public bool IsCondition
        {
            get { return true; }
        }

        private ClientInCarParameter()
        {
            // A missing ClientInCar key yields an enabled parameter that requires a passenger on
            // board.
            ClientInCar = true;
            IsEnabled = true;
        }

        private ClientInCarParameter(bool driverInCar)
        {
            ClientInCar = driverInCar;
            IsEnabled = true;
        }

        public override string ToString()
        {
            return ClientInCar.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// bool.Parse throws on any text other than "True" or "False" (case-insensitive, whitespace
        /// allowed).
        /// </summary>
        public static ClientInCarParameter Parse(RawTariffParameter parameters)
        {
            if (!parameters.DictionaryParameters.ContainsKey(ParameterName))
            {
                return new ClientInCarParameter();
            }

            var stringValue = parameters.DictionaryParameters[ParameterName];
            return new ClientInCarParameter(bool.Parse(stringValue));
        }

        /// <summary>
        /// Two rules conflict on this parameter only when this one is enabled and both require the
        /// same passenger state.
        /// </summary>
        public bool FindConflict(IParameter parameter)
        {
            return IsEnabled && parameter is ClientInCarParameter &&
                   ((ClientInCarParameter) parameter).ClientInCar == this.ClientInCar;
        }
    }
}
