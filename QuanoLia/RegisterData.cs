/*
 * Byte-packed registration record that marshals to one flat unmanaged block: nine inline text
 * buffers, then three integer flags.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Web.Services.Protocols;

namespace QuanoLia
{
	/// <summary>
	/// Pack = 1 leaves no padding: with the default ANSI charset, 9 × 255 = 2295 bytes of text
	/// precede the ints, making 2307 bytes in all.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct RegisterData
	{
		/// <summary>
		/// Holds at most 254 characters plus the terminating null; longer strings are truncated
		/// when marshaled.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
		public string CorpName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
		public string CorpTel;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
		public string Mobil;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
		public string EMail;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
		public string Area;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
		public string UserCardNo;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
		public string FirstUseDate;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
		public string RegDate;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
		public string DVersion;
		public int RegFlag;
		public int UseFlag;
		public int IsSubmit;
	}
}
