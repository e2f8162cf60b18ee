using System;
using System.Collections.Generic;
using System.Threading;

namespace SyteZa.DORLELIO.Server.Drivers
{
    /// <summary>
    /// Waits for the reply to one synchronous RemoteCommand, matched by its CommandId.
    /// </summary>
    public class RemoteCommandSynchronizer
    {
        private readonly ManualResetEvent m_replied = new ManualResetEvent(false);
        private object m_result;
        private string m_exception;

        public RemoteCommandSynchronizer(byte[] command, string commandId)
        {
            Command = command;
            CommandId = commandId;
        }

        public byte[] Command { get; private set; }

        public string CommandId { get; private set; }

        internal void Stop(object result, string exception)
        {
            m_result = result;
            m_exception = exception;
            m_replied.Set();
        }

        /// <summary>
        /// Blocks until the reply comes. A reply with an error text throws RemoteClientException,
        /// no reply within timeout milliseconds throws TimeoutException.
        /// </summary>
        public void WaitSync(int timeout)
        {
            if (!m_replied.WaitOne(timeout, false))
                throw new TimeoutException(string.Format("No reply to the command {0} within {1} ms", CommandId, timeout));
            if (!string.IsNullOrEmpty(m_exception))
                throw new RemoteClientException(m_exception);
        }

        /// <summary>
        /// As WaitSync, then converts the result the way RemoteCommand converts a parameter.
        /// </summary>
        public T WaitSync<T>(int timeout)
        {
            WaitSync(timeout);
            var reply = new RemoteCommand { Parameters = new[] { new RemoteParameter("result", m_result) } };
            return reply.GetParameter<T>("result");
        }
    }

    /// <summary>
    /// The synchronizers waiting for replies; replies arrive on pool threads.
    /// </summary>
    public class RemoteCommandSynchronizerCollection
    {
        private static readonly RemoteCommandSynchronizerCollection m_instance = new RemoteCommandSynchronizerCollection();
        private readonly Dictionary<string, RemoteCommandSynchronizer> m_items = new Dictionary<string, RemoteCommandSynchronizer>();

        public static RemoteCommandSynchronizerCollection Instance
        {
            get { return m_instance; }
        }

        public void Add(RemoteCommandSynchronizer synchronizer)
        {
            lock (m_items)
                m_items[synchronizer.CommandId] = synchronizer;
        }

        public void Remove(RemoteCommandSynchronizer synchronizer)
        {
            lock (m_items)
                m_items.Remove(synchronizer.CommandId);
        }

        /// <summary>
        /// Hands a reply to its waiter; a reply nobody waits for (e.g. after a timeout) is dropped.
        /// </summary>
        public void Stop(string commandId, object result, string exception)
        {
            RemoteCommandSynchronizer synchronizer;
            lock (m_items)
            {
                if (commandId == null || !m_items.TryGetValue(commandId, out synchronizer))
                    return;
            }
            synchronizer.Stop(result, exception);
        }
    }
}
