/*
 * Holds one chat or order message for the driver client and converts it to and from a flat binary
 * record. The text and order constructors chain into the full eleven-argument one, which also
 * derives PhoneNumber from the order looked up through App.Instance or from the first long digit
 * run in the text. The copy constructor takes the phone number as it stands instead. ToArray and
 * FromStream must keep the same field order, and FromStream rebuilds through the full constructor,
 * so PhoneNumber is recomputed on read rather than stored.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using SyteZa.DORLELIO.Common;
using SyteZa.MiteVo.DataStructures;

namespace MiteVo.DRABETRO.DriverClient
{
    public class MessageItem
    {
        #region Public Fields

        private string _Address;
        public string Address
        {
            get { return this._Address; }
            set { this._Address = value; }
        }

        private CorrespondenceType _Correspondence;
        public CorrespondenceType Correspondence
        {
            get { return this._Correspondence; }
            set { this._Correspondence = value; }
        }

        private string _Description;
        public string Description
        {
            get { return this._Description; }
            set { this._Description = value; }
        }

        private bool _Incoming;
        public bool Incoming
        {
            get { return this._Incoming; }
            set { this._Incoming = value; }
        }

        private string _Message;
        public string Message
        {
            get { return this._Message; }
            set { this._Message = value; }
        }

        private int _OrderID;
        public int OrderID
        {
            get { return this._OrderID; }
            set { this._OrderID = value; }
        }

        private int _Tag;
        public int Tag
        {
            get { return this._Tag; }
            set { this._Tag = value; }
        }

        private string _Text;
        public string Text
        {
            get { return this._Text; }
            set { this._Text = value; }
        }

        private DateTime _Time;
        public DateTime Time
        {
            get { return this._Time; }
            set { this._Time = value; }
        }

        private MessageType _Type;
        public MessageType Type
        {
            get { return this._Type; }
            set { this._Type = value; }
        }

        private string _PhoneNumber;
        /// <summary>
        /// Set only inside this class: derived by GetPhoneNumber in the full constructor, or copied
        /// from another item.
        /// </summary>
        public string PhoneNumber
        {
            get { return this._PhoneNumber; }
            private set { this._PhoneNumber = value; }
        }

        private TextOrderInfoEx _OrderInfo;
        public TextOrderInfoEx OrderInfo
        {
            get { return this._OrderInfo; }
            set { this._OrderInfo = value; }
        }

        /// <summary>
        /// True for Voice, VoiceOrderPreliminary and VoiceOrderRush; every other MessageType,
        /// including the text order types, gives false.
        /// </summary>
        public bool IsVoiceMessage
        {
            get { return (this.Type == MessageType.Voice) || (this.Type == MessageType.VoiceOrderPreliminary) || (this.Type == MessageType.VoiceOrderRush); }
        }

        private int _SenderId;
        public int SenderId
        {
            get { return _SenderId; }
            set { _SenderId = value; }
        }

        #endregion Public Fields

        #region Constructors

        /// <summary>
        /// Builds an incoming chat text with no order (-1), tag 0, sender -1 and the current local
        /// time; because OrderID is -1, the phone number is taken from the text.
        /// </summary>
        public MessageItem(string text)
            : this(string.Empty, string.Empty, text, string.Empty, DateTime.Now, MessageType.Text, true, CorrespondenceType.Chat, -1, 0, -1)
        {
        }

        public MessageItem(string address, string message, string text, string description, DateTime time, MessageType type, bool incoming, CorrespondenceType correspondence, int orderID, int tag, int senderId)
        {
            this.Address = address;
            this.Correspondence = correspondence;
            this.Description = description;
            this.Incoming = incoming;
            this.OrderID = orderID;
            this.Text = text;
            this.Message = message;
            this.Tag = tag;
            this.Type = type;
            this.Time = time;
            // Must run after OrderID and Text are assigned, since GetPhoneNumber reads both; moved
            // earlier it would see OrderID 0 and look up that order.
            this.PhoneNumber = this.GetPhoneNumber();
            this.OrderInfo = null;
            this.SenderId = senderId;
        }

        public MessageItem(MessageItem messageItem)
        {
            this.Address = messageItem.Address;
            this.Correspondence = messageItem.Correspondence;
            this.Description = messageItem.Description;
            this.Incoming = messageItem.Incoming;
            this.OrderID = messageItem.OrderID;
            this.Tag = messageItem.Tag;
            this.Text = messageItem.Text;
            this.Message = messageItem.Message;
            this.Type = messageItem.Type;
            this.Time = messageItem.Time;
            this.PhoneNumber = messageItem.PhoneNumber;
            this.SenderId = messageItem.SenderId;
        }
        
        /// <summary>
        /// PhoneNumber is computed by the chained constructor while Text is still empty, and is not
        /// recomputed after the order message is set below.
        /// </summary>
        public MessageItem(int orderId, TextOrderInfoEx textOrderInfo)
            : this(string.Empty, string.Empty, string.Empty, string.Empty, DateTime.Now, MessageType.TextOrderPreliminary, true, CorrespondenceType.Messaging, orderId, 0, -1)
        {
            this.Message = textOrderInfo.OrderMessage;
            this.Text = textOrderInfo.OrderMessage;
            this.OrderInfo = textOrderInfo;
        }
        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Writes the fields in a fixed order that FromStream reads back one for one; PhoneNumber
        /// and OrderInfo are not written. BinaryWriter rejects null strings, so Address,
        /// Description, Message and Text must be non-null here. Time is stored as raw ticks, so its
        /// DateTimeKind is not kept.
        /// </summary>
        public byte[] ToArray()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);

            writer.Write(this.Address);
            writer.Write((int)this.Correspondence);
            writer.Write(this.Description);
            writer.Write(this.Incoming);
            writer.Write(this.Message);
            writer.Write(this.OrderID);
            writer.Write(this.Tag);
            writer.Write(this.Time.Ticks);
            writer.Write(this.Text);
            writer.Write((int)this.Type);
            writer.Write(this.SenderId);

            writer.Close();

            // MemoryStream.ToArray still returns the bytes after the writer's Close has closed the
            // stream.
            return stream.ToArray();
        }

        /// <summary>
        /// Reads one record written by ToArray from the reader's current position and stops just
        /// past it, so records can be read back to back. The last Int32, read inside the
        /// constructor call after all other fields, becomes senderId.
        /// </summary>
        public static MessageItem FromStream(BinaryReader reader)
        {
            var address = reader.ReadString();
            var correspondence = (CorrespondenceType)reader.ReadInt32();
            var description = reader.ReadString();
            var incoming = reader.ReadBoolean();
            var message = reader.ReadString();
            var orderID = reader.ReadInt32();
            var tag = reader.ReadInt32();
            var time = new DateTime(reader.ReadInt64());
            var text = reader.ReadString();
            var type = (MessageType)reader.ReadInt32();
            return new MessageItem(address, message, text, description, time, type, incoming, correspondence, orderID, tag, reader.ReadInt32());
        }

        #endregion Public Methods

        /// <summary>
        /// With an order id, the phone comes from the customer on that order, or stays empty if
        /// App.Instance has no such order. With -1 it is the first run of six or more digits in
        /// Text: "call 0123456789 now" gives "0123456789", while "room 12345" gives an empty
        /// string.
        /// </summary>
        string GetPhoneNumber()
        {
            string phoneNumber = string.Empty;
            if (OrderID != -1)
            {
                MobileOrderInfo mobOrder = App.Instance.GetOrderById(this.OrderID);
                if (mobOrder != null)
                {
                    phoneNumber = mobOrder.CustomerPhone;
                }
            }
            else
            {
                Regex rx = new Regex(@"\d{6}\d*");
                Match r = rx.Match(this.Text);
                phoneNumber = r.Value;
            }
            return phoneNumber;
        }
    }
}
