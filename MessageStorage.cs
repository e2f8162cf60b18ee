/*
 * Keeps the message list under a lock on the list itself. Add, Remove, Clear and SetStatus each
 * end in Changed, outside the lock, which rewrites the whole file and then raises the event. Load
 * is meant to run once at startup. The file holds an Int32 count followed by each item's bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mitevo.Common.Diagnostics;
using SyteZa.DORLELIO.Common;

namespace MiteVo.DRABETRO.DriverClient
{
    /// <summary>
    /// The driver's correspondence (App.Instance.Messages): incoming and outgoing messages, at most
    /// TEXTMESSAGES_MAX_COUNT texts and VOICEMESSAGES_MAX_COUNT voice messages (the oldest go
    /// first). Kept in a file when the SaveCorrespondence setting is on. OnMessagesChanged is raised
    /// on the thread that changed the store.
    /// </summary>
    public class MessageStorage
    {
        private readonly List<MessageItem> m_messages = new List<MessageItem>();
        private readonly string m_fileName;
        /// <summary>
        /// When this is false, Load and Save do nothing and messages live only in memory.
        /// </summary>
        private readonly bool m_save;

        public event Action OnMessagesChanged;

        public MessageStorage(string fileName, bool save)
        {
            m_fileName = fileName;
            m_save = save;
        }

        public IEnumerable<MessageItem> Messages
        {
            // Returns a snapshot, so callers can enumerate without the lock and see none of the
            // later changes.
            get { lock (m_messages) return m_messages.ToArray(); }
        }

        public int Count
        {
            get { lock (m_messages) return m_messages.Count; }
        }

        public void Add(MessageItem item)
        {
            lock (m_messages)
            {
                m_messages.Add(item);
                // Caps are applied per kind after adding. The message with the earliest Time goes
                // first, and that can be the new item if its Time is older.
                RemoveOldest(m => m.IsVoiceMessage, Consts.VOICEMESSAGES_MAX_COUNT);
                RemoveOldest(m => !m.IsVoiceMessage, Consts.TEXTMESSAGES_MAX_COUNT);
            }
            Changed();
        }

        public void Remove(MessageItem item)
        {
            bool removed;
            lock (m_messages)
                removed = m_messages.Remove(item);
            // Nothing is saved or raised when the item was not in the list.
            if (removed)
                Changed();
        }

        public void Clear()
        {
            lock (m_messages)
                m_messages.Clear();
            Changed();
        }

        /// <summary>
        /// The server's delivery state of an outgoing message (found by its id, kept in Address),
        /// held in the message's Tag.
        /// </summary>
        public void SetStatus(string messageId, MessageStatus status)
        {
            MessageItem item;
            lock (m_messages)
                item = m_messages.FirstOrDefault(m => !m.Incoming && m.Address == messageId);
            // An unknown id, or an id that matches only incoming messages, changes nothing.
            if (item == null)
                return;
            item.Tag = (int)status;
            Changed();
        }

        private void RemoveOldest(Func<MessageItem, bool> kind, int max)
        {
            while (m_messages.Count(kind) > max)
                m_messages.Remove(m_messages.Where(kind).OrderBy(m => m.Time).First());
        }

        private void Changed()
        {
            // Save runs before the handlers, so the file already matches what they see.
            Save();
            // The local copy avoids a race with a handler unsubscribing in between.
            Action handler = OnMessagesChanged;
            if (handler != null)
                handler();
        }

        public void Load()
        {
            // Load appends to what is already in memory, applies no caps and raises no change
            // event.
            if (!m_save || !File.Exists(m_fileName))
                return;
            try
            {
                using (BinaryReader reader = new BinaryReader(File.OpenRead(m_fileName)))
                {
                    int count = reader.ReadInt32();
                    lock (m_messages)
                        for (int i = 0; i < count; i++)
                            m_messages.Add(MessageItem.FromStream(reader));
                }
            }
            catch (Exception ex)
            {
                // If the file is damaged, items read before the failure stay loaded and the rest
                // are lost.
                ApplicationLog.LogException(ex);
            }
        }

        public void Save()
        {
            if (!m_save)
                return;
            try
            {
                // File.Create truncates, so each save replaces the whole file.
                using (BinaryWriter writer = new BinaryWriter(File.Create(m_fileName)))
                {
                    MessageItem[] items;
                    lock (m_messages)
                        items = m_messages.ToArray();
                    writer.Write(items.Length);
                    foreach (MessageItem item in items)
                        writer.Write(item.ToArray());
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }
    }
}
