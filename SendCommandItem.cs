/*
 * Holds one outgoing driver command, with its priority, command kind, confirmation flags, send
 * time and a list of loosely typed arguments, and turns it into a flat byte array with
 * BinaryWriter. The properties only store values. ToArray reads the fields straight into a fixed
 * header and then writes each argument as its type's full name followed by its value.
 */
#region Using

using System;
using SyteZa.MiteVo.Enums;
using SyteZa.MiteVo;
using System.IO;

#endregion Using

namespace MiteVo.DRABETRO.DriverClient
{
    public class SendCommandItem
    {
        #region Variables

        private CommandPriority m_priority;
        private DorlelioCommand m_type;
        private int m_commandID;
        private bool m_needConfirmation;
        private bool m_recieved;
        private DateTime m_sendTime;
        /// <summary>
        /// Arguments are stored as objects. Each one is encoded according to its runtime type when
        /// ToArray runs.
        /// </summary>
        private object[] m_data;
        private byte[] m_sendData;

        #endregion Variables

        /// <summary>
        /// A new item starts with DateTime.MinValue as its send time, so ToArray writes 0 ticks
        /// until SendTime is set.
        /// </summary>
        public SendCommandItem()
        {
            m_sendTime = new DateTime();
        }

        #region Properties

        public CommandPriority Priority
        {
            get { return m_priority; }
            set { m_priority = value; }
        }
        public DorlelioCommand Type
        {
            get { return m_type; }
            set { m_type = value; }
        }
        public int CommandID
        {
            get { return m_commandID; }
            set { m_commandID = value; }
        }
        public bool NeedConfirmation
        {
            get { return m_needConfirmation; }
            set { m_needConfirmation = value; }
        }
        public bool Recieved
        {
            get { return m_recieved; }
            set { m_recieved = value; }
        }
        public DateTime SendTime
        {
            get { return m_sendTime; }
            set { m_sendTime = value; }
        }
        public object[] Data
        {
            get { return m_data; }
            set { m_data = value; }
        }
        public byte[] SendData
        {
            get { return m_sendData; }
            set { m_sendData = value; }
        }

        #endregion Properties


        /// <summary>
        /// Header layout: priority and type as 4-byte ints, the two flags as 1 byte each, the send
        /// time as 8 bytes of ticks, then a 4-byte argument count, which is 22 bytes before any
        /// arguments.
        /// </summary>
        public byte[] ToArray()
        {
            MemoryStream strm = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(strm);
            bw.Write((int)m_priority);
            bw.Write((int)m_type);
            bw.Write(m_needConfirmation);
            bw.Write(m_recieved);
            bw.Write(m_sendTime.Ticks);
            // A null argument list gives a count of 0, so the 22-byte result is the same as for an
            // empty array.
            if (m_data == null)
            {
                bw.Write(0);
                bw.Close();
                return strm.ToArray();
            }
            bw.Write(m_data.Length);
            for (int i = 0; i < Data.Length; i++)
            {
                Type typ = m_data[i].GetType();
                // Each argument is prefixed by its type name as a length-prefixed string, so a
                // reader can pick how to decode the value that follows.
                bw.Write(typ.FullName);
                switch (typ.FullName)
                {
                    case "System.Byte":
                        {
                            bw.Write((byte)m_data[i]);
                            break;
                        }
                    case "System.String":
                        {
                            // BinaryWriter writes strings as a 7-bit encoded length followed by
                            // UTF-8 bytes, so "ab" takes 3 bytes.
                            bw.Write((string)m_data[i]);
                            break;
                        }
                    case "System.Int32":
                        {
                            bw.Write((int)m_data[i]);
                            break;
                        }
                    case "System.Single":
                        {
                            bw.Write((float)m_data[i]);
                            break;
                        }
                    case "System.Double":
                        {
                            bw.Write((double)m_data[i]);
                            break;
                        }
                    case "System.Boolean":
                        {
                            bw.Write((bool)m_data[i]);
                            break;
                        }
                    case "System.DateTime":
                        {
                            DateTime temp = (DateTime)m_data[i];
                            // DateTime values are stored as their 8-byte tick count, the same way
                            // as the header's send time.
                            bw.Write(temp.Ticks);
                            break;
                        }
                    case "System.Byte[]":
                        {
                            byte[] dataToWrite = (byte[])m_data[i];
                            // The explicit length tells a reader how many raw bytes follow; for
                            // example, a 3-byte array takes 4 + 3 = 7 bytes.
                            bw.Write(dataToWrite.Length);
                            bw.Write(dataToWrite);
                            break;
                        }
                    // These enum types are written as 4-byte integers, and a reader tells them
                    // apart only by the type name written before them.
                    case "SyteZa.DORLELIO.Common.ClientStatus":
                    case "SyteZa.DORLELIO.Common.WarningType":
                    case "SyteZa.DORLELIO.Common.OrderResult":
                    case "SyteZa.DORLELIO.Common.OrderChoice":
                    case "SyteZa.DORLELIO.Common.Parameter":
                    case "SyteZa.WindowsMobile.GPS.GPSStatus":
                    {
                        bw.Write((int)m_data[i]);
                        break;
                    }
                }

            }
            // Closing the writer flushes its buffered output into the MemoryStream. ToArray still
            // works on a closed MemoryStream.
            bw.Close();
            return strm.ToArray();

        }
    }
}
