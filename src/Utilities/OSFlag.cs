/*
 * Turns the single OS type detected by OSVersionUtility into one boolean per Windows version. It
 * adds group flags for the 9x family, the NT family, any Windows, and the versions counted as able
 * to run .NET 2.0. Every field is set once in the static constructor, whose first read of
 * CURRENT_OS runs OSVersionUtility's own initializer.
 */
using System;
using Microsoft.Win32;

namespace WebMailer.Utilities
{
    /// <summary>
    /// Stores the type of current OS.
    /// </summary>
    internal static class OSFlag
    {
        /// <summary>
        /// True when either family flag is set, so false only when the OS type is Unknown.
        /// </summary>
        internal static readonly bool Win;
        internal static readonly bool Win9x;
        internal static readonly bool WinNT;
        /// <summary>
        /// Leaves out Win95, NT 3.51 and NT 4.0; OSVersionUtility.IsSupported returns this flag.
        /// </summary>
        internal static readonly bool DotNet2_0;

        internal static readonly bool Win95;
        internal static readonly bool Win98;
        internal static readonly bool Win98SE;
        internal static readonly bool WinMe;

        internal static readonly bool WinNT3_51;
        internal static readonly bool WinNT4_0;
        internal static readonly bool Win2000;
        /// <summary>
        /// Also true on 5.2 workstation systems, which GetOSType reports as XP.
        /// </summary>
        internal static readonly bool WinXP;
        internal static readonly bool Win2003;
        internal static readonly bool WinVista;
        internal static readonly bool Win2008;
        /// <summary>
        /// GetOSType maps NT 6.x above 6.0, and any NT major other than 3 to 6, to Win7 or
        /// Win2008R2, so these two flags also cover those versions.
        /// </summary>
        internal static readonly bool Win7;
        internal static readonly bool Win2008R2;

        // .NET Framework:           http://msdn.microsoft.com/en-us/library/b4bfbx37.aspx
        // Runtime Type - OS Version: http://msdn.microsoft.com/en-us/library/ms229064.aspx
        // .NET Framework – OS Version Matrix: http://msdn.microsoft.com/en-us/library/8z6watww.aspx
        // .NET Framework redistributable packages:
        //   http://msdn.microsoft.com/en-us/library/5a4x27ek.aspx

        //   ==========================================================================================================
        //   Platform    Operating System                      Windows   Windows NT/Embedded/CE   Windows Server
        //   Version                                           9x(Me)    Single Desktop SKUs      Multiple Desktop SKUs
        //   ==========================================================================================================
        //   3.51        Win NT 3.51                                        3.51
        //   4.0         Win NT 4.0                                         4.0
        //   4.0         Win 95                            4.0
        //   4.10        Win 98                            4.10
        //   4.90        Win Me                            4.90
        //   5.0         Win 2000                                           5.0                      5.0
        //   5.1         Win XP                                             5.1
        //   5.2         Win XP 64-Bit Edition                              5.2                      5.2
        //   5.2         Win Server 2003, Win Server 2003 R2                                         5.2
        //   5.2         Win Home Server                                                             hs5.2
        //   6.0         Win Vista                                          6.0                      6.0
        //   6.0         Win Server 2008                                                             6.0
        //   6.1         Win 7                                              6.1                      6.1
        //   6.1         Win Server 2008 R2                                                          6.1
        //   ==========================================================================================================

        static OSFlag()
        {
            // At most one per-version flag becomes true; Unknown matches no case and leaves every
            // flag, and so every group flag, false.
            switch (OSVersionUtility.CURRENT_OS)
            {
                case OSType.Win95:          Win95 = true; break;
                case OSType.Win98:          Win98 = true; break;
                case OSType.Win98SE:        Win98SE = true; break;
                case OSType.WinMe:          WinMe = true; break;
                case OSType.WinNT3_51:      WinNT3_51 = true; break;
                case OSType.WinNT4_0:       WinNT4_0 = true; break;
                case OSType.Win2000:        Win2000 = true; break;
                case OSType.WinXP:          WinXP = true; break;
                case OSType.Win2003:        Win2003 = true; break;
                case OSType.WinVista:       WinVista = true; break;
                case OSType.Win2008:        Win2008 = true; break;
                case OSType.Win7:           Win7 = true; break;
                case OSType.Win2008R2:      Win2008R2 = true; break;
            }

            // The group flags are computed after the switch because they read the per-version
            // flags it sets.
            Win9x = Win95 || Win98 || Win98SE || WinMe;
            WinNT = WinNT3_51 || WinNT4_0 || Win2000 || WinXP || Win2003 || WinVista || Win2008 || Win7 || Win2008R2;
            Win = Win9x || WinNT;
            // Example: on Vista, CURRENT_OS is WinVista, so WinVista, WinNT, Win and DotNet2_0 are
            // true and Win9x is false.
            DotNet2_0 = Win98 || Win98SE || WinMe || Win2000 || WinXP || Win2003 || WinVista || Win2008 || Win7 || Win2008R2;
        }
    }
}
