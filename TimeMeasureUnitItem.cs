/*
 * Pairs a TimeMeasureUnit value with display text, so a list can show the text while each item
 * keeps its unit value.
 */
using SyteZa.MiteVo.Tariffs;

namespace MiteVo.DRABETRO.DriverClient
{
    public class TimeMeasureUnitItem
    {
        TimeMeasureUnit _Value;
        public TimeMeasureUnit Value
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

        public TimeMeasureUnitItem(TimeMeasureUnit value, string text)
        {
            Value = value;
            Text = text;
        }

        /// <summary>
        /// Returns the label for controls that display items by ToString; a null Text yields null.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
    }
}
