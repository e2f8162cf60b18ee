using System;

namespace SyteZa.ClientServer.Formatting
{
	public abstract class TypeFormatter
	{
		protected TypeFormatter()
		{
		}

		private static TypeFormatter m_instance = new SimpleTypeFormatter();
		/// <summary>
		/// Process-wide formatter used to map types to names and back; defaults to
		/// SimpleTypeFormatter, and null is rejected.
		/// </summary>
		public static TypeFormatter Instance
		{
			get
			{
				return m_instance;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_instance = value;
			}
		}

		public abstract string GetTypeName(Type type);
		public abstract Type GetType(string typeName);
	}
}
