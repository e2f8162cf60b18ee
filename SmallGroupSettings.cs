/*
 * Holds two boolean settings for small-business groups, each a plain get/set over its own field
 * with no validation; both default to false.
 */
namespace MiteVo.DRABETRO.DriverClient
{
	/// <summary>
	/// Настройки групп малого бизнеса
	/// </summary>
	class SmallGroupSettings
	{
		bool m_smallGroupDenyWork;
		public bool AllowWorkWithoutGPS
		{
			get { return m_smallGroupDenyWork; }
			set { m_smallGroupDenyWork = value; }
		}

		bool m_smallGroupAllowChangeFare;
		public bool AllowChangeFare
		{
			get { return m_smallGroupAllowChangeFare; }
			set { m_smallGroupAllowChangeFare = value; }
		}
	}
}
