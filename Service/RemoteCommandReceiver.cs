/*
 * Executes binary remote commands received from the server. Each command is decoded on a worker
 * thread. A command that carries a result completes the pending synchronizer with its id. Any
 * other command names a public instance method of ServerService, which is invoked with arguments
 * read by parameter name. When the command has an id, the return value or error message is sent
 * back.
 */
using System;
using System.Reflection;
using SyteZa.DORLELIO.Server.Drivers;
using Mitevo.Common.Diagnostics;
using Mitevo.Common.Threading;

namespace MiteVo.DRABETRO.DriverClient.Service
{
    public class RemoteCommandReceiver
    {
        public void Handle(byte[] command)
        {
            // Returns at once, so several commands may run at the same time and finish out of
            // order.
            MonitoredThread.QueueUserWorkItem(state => this.HandleAsynch(command));
        }

        private void HandleAsynch(byte[] command)
        {
            try
            {
                NetworkConnectionStateObserver.Instance.NetworkEventHappen();

                var remoteCommand = RemoteCommandHelper.GetCommand(command);

                if (remoteCommand.IsResult)
                {
                    RemoteCommandSynchronizerCollection.Instance.Stop(remoteCommand.CommandId,
                                                                      remoteCommand.Result,
                                                                      remoteCommand.Exception);
                    return;
                }

                ServerService service = ServerService.Instance;
                MethodInfo method = service.GetType().GetMethod(remoteCommand.Command, BindingFlags.Public | BindingFlags.Instance);
                // Rejects methods declared on object, property and event accessors, and generic
                // definitions, so only ordinary methods can be called by name.
                if (method != null && (method.DeclaringType == typeof(object) || method.IsSpecialName || method.IsGenericMethodDefinition))
                    method = null;
                if (method == null)
                {
                    ApplicationLog.LogException(new Exception(string.Format("A handler for the RemoteCommand '{0}' is not found!", remoteCommand.Command)));                
                    return;
                }

                var parameters = method.GetParameters();
                // Each argument is read from the command by its parameter's name and type.
                object[] args = Array.ConvertAll(parameters, parameter => remoteCommand.GetParameter(parameter.Name, parameter.ParameterType));

                object res = null;
                string exception = string.Empty;

                try
                {
                    res = method.Invoke(service, args);
                }
                catch (Exception exc)
                {
                    ApplicationLog.LogException(exc);
                    // Invoke wraps exceptions thrown by the target, so the inner message is the
                    // one reported.
                    exception = (exc.InnerException ?? exc).Message;
                }

                // Commands without an id get no reply.
                if (!String.IsNullOrEmpty(remoteCommand.CommandId))
                    ServerProxy.Instance.SendRemoteCommandData(RemoteCommandHelper.GetBinaryCommandResult(remoteCommand.CommandId, res, exception));
            }
            catch(Exception ex)
            {
                ApplicationLog.LogException(ex);              
            }
        }
    }
}
