/*
 * Detects the running Windows version once, in the static initializer, and exposes it as
 * CURRENT_OS. GetOSType reads the platform and the major and minor numbers from
 * Environment.OSVersion. Where a desktop and a server release share one number, it calls
 * IsWorkstation, which gets the product type from GetVersionEx.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace WebMailer.Utilities
{
    /// <summary>
    /// Stores the type of current OS.
    /// </summary>
    internal static class OSVersionUtility
    {
        /// <summary>
        /// Field order and sizes follow the native OSVERSIONINFOEX layout, with a 128-character
        /// service-pack string, so GetVersionEx can fill the struct in place.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct OSVERSIONINFOEX{
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public short wServicePackMajor;
            public short wServicePackMinor;
            public short wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }
        const byte VER_NT_WORKSTATION = 1;
        const byte VER_NT_DOMAIN_CONTROLLER = 2;
        const byte VER_NT_SERVER = 3;
        [DllImport("kernel32.dll")]
        static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

        internal static readonly OSType CURRENT_OS;

        static OSVersionUtility()
        {
            CURRENT_OS = GetOSType();
        }

        private static OSType GetOSType()
        {
            switch (Environment.OSVersion.Platform)
            {
                case PlatformID.Win32Windows:
                    switch (Environment.OSVersion.Version.Minor)
                    {
                        case 0: return OSType.Win95;
                        // A service-pack string that trims to nothing gives Win98; any other value
                        // gives Win98SE.
                        case 10: return string.Empty.Equals(Environment.OSVersion.ServicePack.Trim())
                            ? OSType.Win98 : OSType.Win98SE;
                        case 90: return OSType.WinMe;
                    }
                    // Other 9x minor numbers fall through to Unknown.
                    break;
                case PlatformID.Win32NT:
                    switch (Environment.OSVersion.Version.Major)
                    {
                        case 3: return OSType.WinNT3_51;
                        case 4: return OSType.WinNT4_0;
                        case 5: switch (Environment.OSVersion.Version.Minor)
                            {
                                case 0: return OSType.Win2000;
                                case 1: return OSType.WinXP;
                                // Version 5.2 covers both 64-bit XP and Server 2003, so the
                                // product type decides.
                                case 2: return IsWorkstation() ? OSType.WinXP : OSType.Win2003;
                            }
                            // Major 5 with a minor above 2 reaches here and ends as Unknown.
                            break;
                        case 6: switch (Environment.OSVersion.Version.Minor)
                            {
                                case 0: return IsWorkstation() ? OSType.WinVista : OSType.Win2008;
                                case 1: return IsWorkstation() ? OSType.Win7 : OSType.Win2008R2;
                                default:return IsWorkstation() ? OSType.Win7 : OSType.Win2008R2;
                            }
                        // Every NT major not listed, for example 10, is reported as Win7 or
                        // Win2008R2 according to the product type.
                        default:
                            return IsWorkstation() ? OSType.Win7 : OSType.Win2008R2;
                    }
                    break;
            }
            return OSType.Unknown;
        }

        private static bool IsWorkstation()
        {
            OSVERSIONINFOEX osVersionInfo = new OSVERSIONINFOEX();
            // GetVersionEx reads this size to tell which structure it was given, so it must be set
            // before the call.
            osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));
            if (!GetVersionEx(ref osVersionInfo))
            {
                // When there is no Kernel32.dll, it was treated as workstation.
                return true;
            }

            switch (osVersionInfo.wProductType)
            {
                case VER_NT_WORKSTATION:
                    return true;
                // Domain controllers, servers and any unrecognized product type all count as not a
                // workstation.
                case VER_NT_DOMAIN_CONTROLLER:
                case VER_NT_SERVER:
                    return false;
                default:
                    return false;
            }
        }


        internal static bool IsSupported()
        {
            // Supported means DotNet2_0 is set, so Unknown and the oldest releases are
            // unsupported.
            return OSFlag.DotNet2_0;
        }
    }
}
