/*
 * Holds one entry's text, optional image and an attached object; ToString returns the text, so a
 * list showing the item directly displays it.
 */
namespace MiteVo.DRABETRO.DriverClient.Controls
{
	public class MultilineListBoxItem
	{
		string text;

		public string Text
		{
			get { return text; }
			set { text = value; }
		}
		System.Drawing.Image icon;

		public System.Drawing.Image Icon
		{
			get { return icon; }
			set { icon = value; }
		}
		object tag;

		public object Tag
		{
			get { return tag; }
			set { tag = value; }
		}


		public MultilineListBoxItem(string text)
		{
			Text = text;
			Icon = null;
		}

		/// <summary>
		/// Runs the one-argument constructor first, then sets Icon and Tag.
		/// </summary>
		public MultilineListBoxItem(string text, System.Drawing.Image icon, object tag) : this (text)
		{
			Icon = icon;
			Tag = tag;
		}

		public override string ToString()
		{
			return Text;
		}
	}



}
