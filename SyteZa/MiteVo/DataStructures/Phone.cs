using System;
using SyteZa.MiteVo.Addresses;
using SyteZa.MiteVo.Enums;

namespace SyteZa.MiteVo.DataStructures
{
    /// <summary>
    /// Данные телефона
    /// </summary>
    public class Phone
    {
        /// <summary>
        /// -1 marks a phone not yet stored.
        /// </summary>
        private int m_phoneId = -1;
        private string m_number = string.Empty;
        /// <summary>
        /// Тип
        /// </summary>
        private PhoneType m_type;

        /// <summary>
        /// Домашний ли он
        /// </summary>
        private bool m_isPersonal = true;
        /// <summary>
        /// К какому адресу привязан телефон
        /// </summary>
        private AddressInfo m_address;

        public Phone()
        {
        }

        public Phone(string number, PhoneType type)
            : this(-1, number, type, null, true)
        {
        }

        public Phone(int phoneId, string number, PhoneType type)
            : this(phoneId, number, type, null, true)
        {
        }

        public Phone(string number, PhoneType type, bool isPersonal)
            : this(-1, number, type, null, isPersonal)
        {
        }

        public Phone(int phoneId, string number, PhoneType type, AddressInfo address, bool isPersonal)
        {
            m_phoneId = phoneId;
            m_number = number;
            m_type = type;
            m_address = address;
            m_isPersonal = isPersonal;
        }

        /// <summary>
        /// The copy gets PhoneId -1 so it counts as a new record, and it shares the same
        /// AddressInfo instance.
        /// </summary>
        public Phone(Phone phone)
            : this(-1, phone.Number, phone.Type, phone.Address, phone.IsPersonal)
        {

        }

        /// <summary>
        /// Идентификатор телефона
        /// </summary>
        public int PhoneId
        {
            get { return m_phoneId; }
            set { m_phoneId = value; }
        }

        /// <summary>
        /// Номер телефона
        /// </summary>
        public string Number
        {
            get { return m_number; }
            set { m_number = value; }
        }

        /// <summary>
        /// Тип телефона
        /// </summary>
        public PhoneType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        /// <summary>
        /// Адрес, к которому привязан телефон
        /// </summary>
        public AddressInfo Address
        {
            get { return m_address; }
            set { m_address = value; }
        }

        /// <summary>
        /// Является ли телефон личным
        /// </summary>
        public bool IsPersonal
        {
            get { return m_isPersonal; }
            set { m_isPersonal = value; }
        }

        public override string ToString()
        {
            return string.Format("{0} - {1}", m_number, m_type);
        }

        public override bool Equals(object phone)
        {
            if (ReferenceEquals(null, phone)) return false;
            if (ReferenceEquals(this, phone)) return true;
            if (phone.GetType() != typeof(Phone)) return false;
            return Equals((Phone)phone);
        }

        public bool Equals(Phone obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Address is compared through AddressInfo.Equals, which calls Correct on both
            // addresses.
            return obj.m_phoneId == m_phoneId && Equals(obj.m_number, m_number) && Equals(obj.m_type, m_type) && Equals(obj.m_address, m_address) && obj.m_isPersonal.Equals(m_isPersonal);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = m_phoneId;
                result = (result * 397) ^ (m_number != null ? m_number.GetHashCode() : 0);
                result = (result * 397) ^ m_type.GetHashCode();
                result = (result * 397) ^ (m_address != null ? m_address.GetHashCode() : 0);
                result = (result * 397) ^ m_isPersonal.GetHashCode();
                return result;
            }
        }
    }
}
