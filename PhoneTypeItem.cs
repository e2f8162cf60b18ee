/*
 * Pairs a PhoneType enum value with display text, so a list can show the text while each item
 * still carries its enum value.
 */
using SyteZa.MiteVo.Enums;

namespace MiteVo.DRABETRO.DriverClient
{
    public class PhoneTypeItem
    {
        PhoneType _Value;
        public PhoneType Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        string _Text;
        public string Text
        {
            get { return _Text; }
            set { _Text = value; }
        }

        public PhoneTypeItem(PhoneType value, string text)
        {
            Value = value;
            Text = text;
        }

        /// <summary>
        /// Controls that display items by ToString show this label.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
    }
}
