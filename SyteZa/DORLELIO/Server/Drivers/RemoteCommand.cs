using System;
using System.Linq;
using Mitevo.Common.TinyBinaryFormatter;

namespace SyteZa.DORLELIO.Server.Drivers
{
    /// <summary>
    /// Wire message for both requests and replies. IsResult tells them apart; a reply carries
    /// Result and Exception instead of Command and Parameters.
    /// </summary>
    [Serializable]
    public class RemoteCommand
    {
        #region Public Properties

        public string CommandId { get; set; }

        public bool IsResult { get; set; }

        public object Result { get; set; }

        public string Exception { get; set; }

        public string Command { get; set; }

        public int CountParameters { get; set; }

        public RemoteParameter[] Parameters { get; set; }
        #endregion

        #region Construction & Initialization

        public RemoteCommand() { }

        public RemoteCommand(RemoteCommands command, RemoteParameter[] parameters)
            : this(command, parameters, string.Empty)
        {
        }

        /// <summary>
        /// Throws on a null parameters array because Length is read. The command enum is sent as
        /// its name.
        /// </summary>
        public RemoteCommand(RemoteCommands command, RemoteParameter[] parameters, string commandId)
        {
            CountParameters = parameters.Length;
            Command = command.ToString();
            Parameters = parameters;
            CommandId = commandId;
        }

        public RemoteCommand(string commandId, object result, string exception)
        {
            CommandId = commandId;
            Result = result;
            Exception = exception;
            IsResult = true;
        }
        #endregion

        #region Public functions

        /// <summary>
        /// Looks a parameter up by name, ignoring case; the first match wins. A missing or null
        /// value gives default(T).
        /// </summary>
        public T GetParameter<T>(string name)
        {
            var taxParameter = Parameters.Where(
                parameter => parameter.Name.ToLower() == name.ToLower()).Select(parameter => parameter.Value).FirstOrDefault();
            if (taxParameter == null) return default(T);
            // Exact type matches come back as they are. A double can be read as a decimal, and a
            // string can be read as an enum ignoring case. Anything else is treated as formatter
            // data: a BinaryArray, or else a cast to BinaryObject, which throws for other types.
            if (taxParameter.GetType() == typeof(T)) return (T)taxParameter;
            if (typeof(T) == typeof(object)) return (T)taxParameter;
            if (typeof(T) == typeof(decimal) && taxParameter is double)
                return (T)(object) Convert.ToDecimal(taxParameter);
            if (typeof(T).BaseType == typeof(Enum) && taxParameter is string)
                return (T) Enum.Parse(typeof (T), taxParameter.ToString(), true);
            if (taxParameter is BinaryArray)
                return TinyFormatter.Deserialize<T>((BinaryArray)taxParameter);
            return TinyFormatter.Deserialize<T>((BinaryObject)taxParameter);
        }

        /// <summary>
        /// The non-generic form of GetParameter&lt;T&gt;. A missing value gives a new default
        /// instance for value types and null for reference types.
        /// </summary>
        public object GetParameter(string name, Type type)
        {
            var taxParameter = Parameters.Where(
                parameter => parameter.Name.ToLower() == name.ToLower()).Select(parameter => parameter.Value).FirstOrDefault();
            if (taxParameter == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (taxParameter.GetType() == type) return taxParameter;
            if (type == typeof(object)) return taxParameter;
            if (type == typeof(decimal) && taxParameter is double)
                return Convert.ToDecimal(taxParameter);
            if (type.BaseType == typeof(Enum) && taxParameter is string)
                return Enum.Parse(type, taxParameter.ToString(), true);
            if (taxParameter is BinaryArray)
                return TinyFormatter.Deserialize((BinaryArray)taxParameter, type);
            return TinyFormatter.Deserialize((BinaryObject)taxParameter, type);
        }

        /// <summary>
        /// Matches names ignoring case, like the lookups, and throws if Parameters is null.
        /// </summary>
        public bool HasParameter(string name)
        {
            return Parameters.Any(parameter => parameter.Name.ToLower() == name.ToLower());
        }
        #endregion
    }
}
