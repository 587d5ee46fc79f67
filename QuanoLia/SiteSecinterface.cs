/*
 * Declares fixed-layout structures for passing certificate, error and product data to unmanaged
 * code. Each uses sequential layout with 1-byte packing and inline fixed-length strings, so field
 * order and sizes must match the unmanaged side exactly.
 */
namespace QuanoLia
{
    using System.Runtime.InteropServices;
    using System.Security;
    /// <summary>
    /// With the default ANSI character set, each string takes 128 bytes including its terminator,
    /// so the structure is 4 + 6 × 128 = 772 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct CertInfo
    {
        public int Size;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=0x80)]
        public string Region;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=0x80)]
        public string CompanyName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=0x80)]
        public string CertCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=0x80)]
        public string SafeCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=0x80)]
        public string Tel;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=0x80)]
        public string DogNum;
    }

    /// <summary>
    /// ErrorMsg holds up to 254 characters plus a terminator, giving 259 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct ErrorInfo
    {
        public int ErrorCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=0xff)]
        public string ErrorMsg;
    }

    /// <summary>
    /// Three strings of 20, 20 and 30 bytes followed by two ints give 78 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct ProductInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=20)]
        public string ProductSeries;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=20)]
        public string ProductNO;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=30)]
        public string DogNO;
        public int UserNumber;
        public int AccountNumber;
    }
}
