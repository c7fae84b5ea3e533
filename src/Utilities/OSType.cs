namespace WebMailer.Utilities {
	/// <summary>
	/// OS を表す値を列挙します。
	/// </summary>
	internal enum OSType {

		/// <summary>
		/// 不明な OS を表します。
		/// </summary>
		Unknown,

		/// <summary>
		/// Windows95 を表します。
		/// </summary>
		Win95,

		/// <summary>
		/// Windows98 を表します。
		/// </summary>
		Win98,

		/// <summary>
		/// Windows98SE を表します。
		/// </summary>
		Win98SE,

		/// <summary>
		/// WindowsMe を表します。
		/// </summary>
		WinMe,

		/// <summary>
		/// WindowsNT3.51 を表します。
		/// </summary>
		WinNT3_51,

		/// <summary>
		/// WindowsNT4.0 を表します。
		/// </summary>
		WinNT4_0,

		/// <summary>
		/// Windows2000 を表します。
		/// </summary>
		Win2000,

		/// <summary>
		/// WindowsXP を表します。
		/// </summary>
		WinXP,

		/// <summary>
		/// Windows Server 2003 を表します。
		/// </summary>
		Win2003,

		/// <summary>
		/// WindowsVista を表します。
		/// </summary>
		WinVista,

		/// <summary>
		/// Windows Server 2008 を表します。
		/// </summary>
		Win2008,

		/// <summary>
		/// Windows7 を表します。
		/// </summary>
		Win7,

		/// <summary>
		/// Windows Server 2008 R2 を表します。
		/// </summary>
		Win2008R2,

	}
}
