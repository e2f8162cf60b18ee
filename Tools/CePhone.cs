using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using Mitevo.Common.Diagnostics;
using MiteVo.DRABETRO.DriverClient.WinCETelephony;

namespace MiteVo.DRABETRO.DriverClient.Tools
{
    /// <summary>
    /// Places a voice call over the device's cellular line through TAPI. Each call to Call opens
    /// and shuts down its own TAPI session.
    /// </summary>
    public class CePhone
    {
        private const uint LineInitializeExOptionUseHiddenWindow = 1;
        private const int TapiVersion20 = 0x20000;
        private const int TapiVersion22 = 0x20002;
        private const int LineErrInvalLineHandle = unchecked((int)0x8000002B);
        private const int LineMediaModeInteractiveVoice = 4;
        private const string CellularLineName = "Cellular Line";

        public static event Action<string> OnPhoneError;

        /// <summary>
        /// Failures reported by TAPI go to OnPhoneError. Exceptions are only logged. The line and
        /// TAPI session are released in the finally block on every path.
        /// </summary>
        public static void Call(string phoneNumber)
        {
            IntPtr hLineApp = IntPtr.Zero;
            IntPtr hLine = IntPtr.Zero;

            try
            {
                // Инициализация TAPI
                int deviceNumber, tapiVersion;
                int errorCode = InitializeLine(out hLineApp, out deviceNumber, out tapiVersion);

                if (errorCode != (int)TapiErrors.Success)
                {
                    ProccessErrorCode(errorCode);
                    return;
                }

                int deviceLineId;
                // If no line named "Cellular Line" is found, deviceLineId stays -1 and OpenLine is
                // still tried. Its error code is then handled like any other failure.
                GetCellularLineId(hLineApp, deviceNumber, tapiVersion, out deviceLineId);

                errorCode = OpenLine(hLineApp, out hLine, tapiVersion, deviceLineId);

                if (errorCode != (int)TapiErrors.Success)
                {
                    ProccessErrorCode(errorCode);
                    return;
                }

                errorCode = MakeCall(hLine, phoneNumber);

                if (errorCode < (int)TapiErrors.Success)
                {
                    ProccessErrorCode(errorCode);
                    return;
                }

                // Calling CloseLine again in finally also ends in lineClose and lineShutdown with
                // the same handles. Both are called with non-zero handles whenever they were
                // opened.
                CloseLine(hLineApp, hLine);
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
            finally
            {
                CloseLine(hLineApp, hLine);
            }
        }

        /// <summary>
        /// Asks for TAPI 2.0 with a hidden callback window. tapiVersion is passed by ref, so it
        /// holds the version TAPI settles on afterwards. deviceNumber receives the count of line
        /// devices.
        /// </summary>
        private static int InitializeLine(out IntPtr hLineApp, out int deviceNumber, out int tapiVersion)
        {
            // LINEINITIALIZEEXPARAMS structure
            LINEINITIALIZEEXPARAMS lineExParams = new LINEINITIALIZEEXPARAMS
            {
                dwTotalSize = (uint)Marshal.SizeOf(typeof(LINEINITIALIZEEXPARAMS)),
                dwOptions = LineInitializeExOptionUseHiddenWindow
            };

            tapiVersion = TapiVersion20;
            return Tapi.lineInitializeEx(out hLineApp, IntPtr.Zero, null,
                "MiteVoDriver Client", out deviceNumber, ref tapiVersion, ref lineExParams);
        }

        /// <summary>
        /// Scans line devices 0 to deviceNumber-1 and returns the index of the first one whose name
        /// equals "Cellular Line", ignoring case. Returns -1 if none matches.
        /// </summary>
        private static void GetCellularLineId(IntPtr hLineApp, int deviceNumber,
            int tapiVersion, out int deviceLineId)
        {
            deviceLineId = -1;

            LINEEXTENSIONID lineExtensionId = new LINEEXTENSIONID();
            LINEDEVCAPS lineDevCaps = new LINEDEVCAPS();

            for (int i = 0; i < deviceNumber; i++)
            {
                int tapiVer;

                // Devices that cannot agree on a version between 2.0 and 2.2 are skipped.
                if (Tapi.lineNegotiateAPIVersion(hLineApp, i,
                    tapiVersion, TapiVersion22, out tapiVer,
                    out lineExtensionId) == (int)TapiErrors.Success)
                {
                    IntPtr lineDevCapsPtr = Marshal.AllocHGlobal(
                        Marshal.SizeOf(typeof(LINEDEVCAPS)));

                    LINEDEVCAPS lp = (LINEDEVCAPS)Marshal.PtrToStructure(lineDevCapsPtr,
                        typeof(LINEDEVCAPS));

                    // TAPI reads dwTotalSize to know how much buffer it may fill. It reports the
                    // size it needs in dwNeededSize.
                    lp.dwTotalSize = Marshal.SizeOf(lineDevCaps);
                    lp.dwNeededSize = Marshal.SizeOf(lineDevCaps);

                    Marshal.StructureToPtr(lp, lineDevCapsPtr, false);

                    int errorCode = (int)TapiErrors.StructureTooSmall;
                    // Grows the buffer until TAPI fits the variable-length part. For example, with
                    // dwTotalSize 200 and dwNeededSize 520, the buffer is resized to 520 bytes and
                    // the call is retried.
                    while (errorCode == (int)TapiErrors.StructureTooSmall)
                    {
                        errorCode = Tapi.lineGetDevCaps(hLineApp, i, tapiVer, 0, lineDevCapsPtr);

                        lp = (LINEDEVCAPS)Marshal.PtrToStructure(lineDevCapsPtr, typeof(LINEDEVCAPS));

                        if (errorCode != (int)TapiErrors.StructureTooSmall
                            && !(lp.dwTotalSize < lp.dwNeededSize))
                        {
                            break;
                        }

                        lineDevCapsPtr = Marshal.ReAllocHGlobal(lineDevCapsPtr,
                            new IntPtr(lp.dwNeededSize));

                        errorCode = (int)TapiErrors.StructureTooSmall;
                        lp.dwTotalSize = lp.dwNeededSize;

                        Marshal.StructureToPtr(lp, lineDevCapsPtr, false);
                    }

                    if (errorCode == (int)TapiErrors.Success)
                    {
                        byte[] bytes = new byte[lp.dwTotalSize];
                        Marshal.Copy(lineDevCapsPtr, bytes, 0, bytes.Length);

                        // The line name is UTF-16 at dwLineNameOffset bytes into the copied
                        // buffer. The trailing NUL characters are trimmed before comparing.
                        var name = Encoding.Unicode.GetString(bytes, lp.dwLineNameOffset,
                            lp.dwLineNameSize).Trim(new[] { (char)0x00 });

                        if (name.Equals(CellularLineName, StringComparison.OrdinalIgnoreCase))
                        {
                            deviceLineId = i;
                            // The buffer is freed here because break skips the FreeHGlobal after
                            // the if.
                            Marshal.FreeHGlobal(lineDevCapsPtr);
                            break;
                        }
                    }

                    Marshal.FreeHGlobal(lineDevCapsPtr);
                }
            }
        }

        private static int OpenLine(IntPtr hLineApp, out IntPtr hLine, int tapiVersion, int deviceLineId)
        {
            // The process handle and owner privilege are passed to lineOpen so this process owns
            // the calls on the line.
            var hOwnerProcess = Tapi.OpenProcess(0x400, 0, Process.GetCurrentProcess().Id);
            return Tapi.lineOpen(hLineApp, deviceLineId, out hLine, tapiVersion, 0, hOwnerProcess.ToInt32(),
                                 (int)Privileges.OwnerPrivilege, LineMediaModeInteractiveVoice, IntPtr.Zero);
        }

        private static int MakeCall(IntPtr hLine, string phoneNumber)
        {
            // Returns INVALIDLINEHANDLE if OpenLine left no handle, without calling TAPI.
            if (hLine == IntPtr.Zero)
                return LineErrInvalLineHandle;

            var callParams = new IntPtr();
            return Tapi.lineMakeCall(hLine, out callParams, phoneNumber, 0, IntPtr.Zero);
        }

        private static void CloseLine(IntPtr hLineApp, IntPtr hLine)
        {
            if (hLine != IntPtr.Zero)
                Tapi.lineClose(hLine);

            if (hLineApp != IntPtr.Zero)
                Tapi.lineShutdown(hLineApp);
        }

        /// <summary>
        /// The specific error code is not passed on. Subscribers only get a generic message.
        /// </summary>
        private static void ProccessErrorCode(int errorCode)
        {
            if (OnPhoneError != null)
                OnPhoneError(Strings.StrTapiError);
        }
    }
}
