namespace Mitevo.Common.Serialization
{
	/// <summary>
	/// The formatted text and, when any, the binary side data that "binary:offset:length" refers to.
	/// </summary>
	public class FormattedData
	{
		public FormattedData(string formattedString, IBinaryDataContainer binaryData)
		{
			FormattedString = formattedString;
			BinaryData = binaryData;
		}

		public string FormattedString { get; private set; }

		public IBinaryDataContainer BinaryData { get; private set; }
	}
}
