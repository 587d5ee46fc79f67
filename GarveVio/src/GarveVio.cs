/*
 * Declares value types whose memory layout matches fixed-size native records, so certificate,
 * product and registration data can be marshaled to and from unmanaged code as byte blocks, plus
 * an int-backed set of status codes. Field order, Pack = 1 and each SizeConst together fix every
 * offset, so reordering or resizing a field shifts everything after it.
 */
using System.Runtime.InteropServices;

namespace GarveVio
{
    /// <summary>
    /// With Pack = 1 and the default Ansi character set, this record is 4 + 6 × 128 = 772 bytes
    /// with no padding; each string keeps at most 127 characters because marshaling reserves the
    /// last byte for the terminating null.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CertInfo
    {
        public int Size;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string Region;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string CompanyName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string CertCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string SafeCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string Tel;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DogNum;
    }

    /// <summary>
    /// The three strings take 20 + 20 + 30 = 70 bytes, so UserNumber sits at offset 70 and
    /// AccountNumber at 74, unaligned because of Pack = 1, for a 78-byte total.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ProductInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string ProductSeries;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string ProductNO;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
        public string DogNO;
        public int UserNumber;
        public int AccountNumber;
    }

    /// <summary>
    /// Nine 255-byte strings (2295 bytes) come before the three ints, giving 2307 bytes; longer
    /// text is cut to 254 characters when marshaled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RegisterData
    {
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

    /// <summary>
    /// Being int-backed, these codes occupy four bytes, the same as the int fields above.
    /// </summary>
    public enum WebDogMsg : int
    {
        MSG_NULL = 1,
        LOCAL_READ_FAIL = 2,
        LOCAL_OUTDATE = 4,
        LOCAL_DATA_INVALID = 8,
        LOCAL_READ_OK = 16,
        WEB_TIMEOUT = 32,
        WEB_DATA_INVALID = 64,
        WEB_READ_OK = 128,
        LOCAL_WRITE_FAIL = 256,
        LOCAL_WRITE_OK = 1024,
        WEB_DOG_NOTFOUND = 2048,
        WEB_DOG_DELETED = 4096,
        WEB_UUID_INVALID = 8192,
        WEB_VERSION_INVALID = 16384,
        WEB_REGCODE_INVALID = 32768,
        WEB_REBNAME_INVALID = 65535,
        WEB_REGINFO_INVALID = 131072,
        WEB_CODE_FAIL = 262144,
        LOCAL_CODE_FAIL = 524288,
        WEB_CHECK_INVALID = 1048576,
        WEB_LOCALCHECK_INVALID = 2097152,
        WEB_NOT_REG = 4194304,
        WEB_NOT_CHECK = 8388608,
        WEB_NEED_REGCODE = 16777216,
        LOCAL_NOT_BIND = 33554432,
    }
}
