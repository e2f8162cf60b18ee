/*
 * Holds one phone row for a grid: a display label for the phone kind, the number, and its
 * PhoneType enum value, all filled in by the constructor.
 */
using System;

using SyteZa.MiteVo.Enums;

namespace MiteVo.DRABETRO.DriverClient
{
    public class PhoneDataGridItem
    {
        string _PhoneType;
        public string PhoneType
        {
            get { return _PhoneType; }
            set { _PhoneType = value; }
        }

        string _PhoneNumber;
        public string PhoneNumber
        {
            get { return _PhoneNumber; }
            set { _PhoneNumber = value; }
        }

        PhoneType _Type;
        public PhoneType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        /// <summary>
        /// The label text and the enum value are stored separately, and nothing here checks that
        /// they match.
        /// </summary>
        public PhoneDataGridItem(string phoneTypeText, string phoneNumber, PhoneType type)
        {
            PhoneType = phoneTypeText;
            PhoneNumber = phoneNumber;
            Type = type;
        }
    }
}
