using System;

namespace SyteZa.DORLELIO.Server.Drivers
{
    /// <summary>
    /// A named argument of a RemoteCommand. The receiver matches it to a handler parameter by
    /// name, ignoring case.
    /// </summary>
    [Serializable]
    public class RemoteParameter
    {
        public RemoteParameter()
        {
        }

        public RemoteParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }
}
