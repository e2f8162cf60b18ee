using Mitevo.Common.TinyBinaryFormatter;

namespace SyteZa.DORLELIO.Server.Drivers
{
    /// <summary>
    /// Builds RemoteCommand objects and moves them to and from the TinyFormatter binary form.
    /// </summary>
    public static class RemoteCommandHelper
    {
        /// <summary>
        /// Without a commandId the command is sent with an empty string id.
        /// </summary>
        public static byte[] GetBinaryCommand(RemoteCommands command, params RemoteParameter[] objects)
        {
            var remoteCommmand = new RemoteCommand(command, objects);
            return TinyFormatter.Serialize(remoteCommmand);
        }

        public static byte[] GetBinaryCommand(RemoteCommands command, string commandId, params RemoteParameter[] objects)
        {
            var remoteCommmand = new RemoteCommand(command, objects, commandId);
            return TinyFormatter.Serialize(remoteCommmand);
        }

        public static byte[] GetBinaryCommandResult(string commandId, object result, string exception)
        {
            var remoteCommmand = new RemoteCommand(commandId, result, exception);
            return TinyFormatter.Serialize(remoteCommmand);
        }

        public static RemoteCommand GetCommand(byte [] binaryCommand)
        {
            return TinyFormatter.Deserialize<RemoteCommand>(binaryCommand);
        }
    }
}
