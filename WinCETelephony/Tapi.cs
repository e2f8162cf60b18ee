using System;
using System.Runtime.InteropServices;

namespace MiteVo.DRABETRO.DriverClient.WinCETelephony
{
	/// <summary>
	/// Result codes of the TAPI line* calls (LINEERR_*).
	/// </summary>
	public enum TapiErrors
	{
		Success = 0,
		StructureTooSmall = unchecked((int)0x8000004D)
	}

	/// <summary>
	/// Call privileges asked for in lineOpen (LINECALLPRIVILEGE_*).
	/// </summary>
	public enum Privileges
	{
		OwnerPrivilege = 0x00000004
	}

	public delegate void LineCallback(int hDevice, int message, int instance, int param1, int param2, int param3);

	[StructLayout(LayoutKind.Sequential)]
	public struct LINEINITIALIZEEXPARAMS
	{
		public uint dwTotalSize;
		public uint dwNeededSize;
		public uint dwUsedSize;
		public uint dwOptions;
		public IntPtr hEvent;
		public uint dwCompletionKey;
	}

	/// <summary>
	/// The fixed part of LINEDEVCAPS up to the line name; the strings follow at their offsets.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct LINEDEVCAPS
	{
		public int dwTotalSize;
		public int dwNeededSize;
		public int dwUsedSize;
		public int dwProviderInfoSize;
		public int dwProviderInfoOffset;
		public int dwSwitchInfoSize;
		public int dwSwitchInfoOffset;
		public int dwPermanentLineID;
		public int dwLineNameSize;
		public int dwLineNameOffset;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct LINEEXTENSIONID
	{
		public uint dwExtensionID0;
		public uint dwExtensionID1;
		public uint dwExtensionID2;
		public uint dwExtensionID3;
	}

	/// <summary>
	/// The telephony (TAPI) calls of the Windows CE system.
	/// </summary>
	public static class Tapi
	{
		private const string CoreDll = "coredll.dll";

		[DllImport(CoreDll, CharSet = CharSet.Unicode)]
		public static extern int lineInitializeEx(out IntPtr hLineApp, IntPtr hInstance, LineCallback callback,
			string friendlyAppName, out int numDevices, ref int apiVersion, ref LINEINITIALIZEEXPARAMS parameters);

		[DllImport(CoreDll)]
		public static extern int lineNegotiateAPIVersion(IntPtr hLineApp, int deviceId, int apiLowVersion,
			int apiHighVersion, out int apiVersion, out LINEEXTENSIONID extensionId);

		[DllImport(CoreDll)]
		public static extern int lineGetDevCaps(IntPtr hLineApp, int deviceId, int apiVersion, int extVersion, IntPtr lineDevCaps);

		[DllImport(CoreDll)]
		public static extern int lineOpen(IntPtr hLineApp, int deviceId, out IntPtr hLine, int apiVersion, int extVersion,
			int callbackInstance, int privileges, int mediaModes, IntPtr callParams);

		[DllImport(CoreDll, CharSet = CharSet.Unicode)]
		public static extern int lineMakeCall(IntPtr hLine, out IntPtr hCall, string destAddress, int countryCode, IntPtr callParams);

		[DllImport(CoreDll)]
		public static extern int lineClose(IntPtr hLine);

		[DllImport(CoreDll)]
		public static extern int lineShutdown(IntPtr hLineApp);

		[DllImport(CoreDll, SetLastError = true)]
		public static extern IntPtr OpenProcess(int desiredAccess, int inheritHandle, int processId);
	}
}
