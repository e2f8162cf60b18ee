namespace SyteZa.Win32
{
	/// <summary>
	/// Virtual key codes.
	/// </summary>
	public enum VK : byte
	{
		BACK = 0x08
	}
}
