/*
 * Wraps two native libraries through P/Invoke. The first offers buffer read and write, encryption,
 * login and check routines. The second offers dog error text, registration data and update
 * validity. The private externs return int, and the public wrappers turn any nonzero result into
 * true; some externs are public and return raw values. InvokeSecOp copies two managed values into
 * unmanaged memory around a native SecOp call and copies them back, so the caller's variables see
 * what the native code wrote.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace QuanoLia
{
    internal class GSecurityLib
    {
        private const string CModuleName = "gsecurity.dll";
        private const string DogRWModuleName = "DogRW.dll";

        #region Imports

        /// <summary>
        /// SetLastError lets callers read the native error code with Marshal.GetLastWin32Error
        /// right after a call; ThrowOnUnmappableChar makes string arguments that do not fit the
        /// ANSI code page throw instead of being replaced.
        /// </summary>
        [DllImport(CModuleName, EntryPoint = "ReadBuffer", CharSet = CharSet.Ansi, SetLastError = true, ThrowOnUnmappableChar = true)]
        unsafe private static extern int SecurityReadBuffer(void* buffer, int length);

        [DllImport(CModuleName, EntryPoint = "WriteBuffer", CharSet = CharSet.Ansi, SetLastError = true, ThrowOnUnmappableChar = true)]
        unsafe private static extern int SecurityWriteBuffer(void* buffer, int length);

        [DllImport(CModuleName, EntryPoint = "SecOp", CharSet = CharSet.Ansi, SetLastError = true, ThrowOnUnmappableChar = true)]
        unsafe private static extern int SecOp(int code, void* p1, void* p2, int handle = 0);

        [DllImport(CModuleName, EntryPoint = "ReadTableValue", CharSet = CharSet.Ansi, SetLastError = true, ThrowOnUnmappableChar = true)]
        public static extern int ReadTableValue(int i);

        [DllImport(CModuleName, EntryPoint = "Check", CharSet = CharSet.Ansi, SetLastError = true, ThrowOnUnmappableChar = true)]
        private static extern int SecurityCheck();

        [DllImport(CModuleName, EntryPoint = "SuperCheck", CharSet = CharSet.Ansi, SetLastError = true, ThrowOnUnmappableChar = true)]
        private static extern int SecuritySuperCheck();

        [DllImport(CModuleName, EntryPoint = "Login", CharSet = CharSet.Ansi, SetLastError = true, ThrowOnUnmappableChar = true)]
        private static extern int SecurityLogin(ref ProductInfo product, string password);

        [DllImport(CModuleName, EntryPoint = "Logout", CharSet = CharSet.Ansi, SetLastError = true, ThrowOnUnmappableChar = true)]
        public static extern void Logout();

        [DllImport(CModuleName, EntryPoint = "Encrypt", CharSet = CharSet.Ansi, SetLastError = true, ThrowOnUnmappableChar = true)]
        unsafe private static extern int SecurityEncrypt(void* buffer, int length);

        [DllImport(CModuleName, EntryPoint = "Decrypt", CharSet = CharSet.Ansi, SetLastError = true, ThrowOnUnmappableChar = true)]
        unsafe private static extern int SecurityDecrypt(void* buffer, int length);

        //获取最后一次验证错误

        [DllImport(CModuleName, EntryPoint = "GetLastCheckError", CharSet = CharSet.Ansi, SetLastError = true, ThrowOnUnmappableChar = true)]
        unsafe private static extern IntPtr SecurityGetLastCheckError();


        //获得最后一次是否有错误,当lastcheckerror可获得信息有问题时,主要调用此 

        [DllImport(CModuleName, EntryPoint = "IsLastCheckError", CharSet = CharSet.Ansi, SetLastError = true, ThrowOnUnmappableChar = true)]
        private static extern int SecurityIsLastCheckError();

        //获取加密锁是否存在错误

        [DllImport(DogRWModuleName, EntryPoint = "GetDogError", CharSet = CharSet.Ansi, SetLastError = true, ThrowOnUnmappableChar = true)]
        public static extern void GetDogError(StringBuilder s, int len);


        /// <summary>
        /// Output, like the StringBuilder given to GetDogError, needs enough capacity for what the
        /// native code writes, because the marshaler hands over a buffer of that capacity.
        /// </summary>
        [DllImport(DogRWModuleName, EntryPoint = "GetRegionAndCode", CharSet = CharSet.Ansi, SetLastError = true, ThrowOnUnmappableChar = true)]
        public static extern void GetRegionAndCode(string Region, int Code, StringBuilder Output);

        /// <summary>
        /// remainday is passed by reference so the native code can write a count back;
        /// SecurityCheckUPdateValid returns this result unchanged.
        /// </summary>
        [DllImport(DogRWModuleName, EntryPoint = "CheckUPdateValid", CharSet = CharSet.Ansi, SetLastError = true, ThrowOnUnmappableChar = true)]
        public static extern int CheckUPdateValid(string version, ref int remainday);

        [DllImport(DogRWModuleName, EntryPoint = "WriteRegisterData2", CharSet = CharSet.Ansi, SetLastError = true, ThrowOnUnmappableChar = true)]
        public static extern int WriteRegisterData2([In] RegisterData data);

        /// <summary>
        /// data is marshaled in both directions, so fields filled by the native code are copied
        /// back into the caller's value.
        /// </summary>
        [DllImport(DogRWModuleName, EntryPoint = "ReadRegisterData2", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall, ThrowOnUnmappableChar = true)]
        public static extern int ReadRegisterData2([In, Out] ref RegisterData data, int rValue);


        #endregion

        /// <summary>
        /// Buffers are sized with Marshal.SizeOf, so T1 and T2 must be types the marshaler can lay
        /// out, otherwise SizeOf throws.
        /// </summary>
        private static unsafe int InvokeSecOp<T1, T2>(int opCode, ref T1 p1, ref T2 p2, int handle)
        {
            int len1 = Marshal.SizeOf(p1);
            var ptr1 = Marshal.AllocHGlobal(len1);
            // fDeleteOld is false because the freshly allocated block holds no earlier structure
            // to release.
            Marshal.StructureToPtr(p1, ptr1, false);

            int len2 = Marshal.SizeOf(p2);
            var ptr2 = Marshal.AllocHGlobal(len2);
            Marshal.StructureToPtr(p2, ptr2, false);
            try
            {
                int r = GSecurityLib.SecOp(15, (void*)ptr1, (void*)ptr2, 0);

                p1 = (T1)Marshal.PtrToStructure(ptr1, typeof(T1));
                p2 = (T2)Marshal.PtrToStructure(ptr2, typeof(T2));
                return r;
            }
            finally
            {
                // Runs after the copy-back, so PtrToStructure reads memory that is still
                // allocated, and it frees both blocks even if the native call or copy-back throws.
                Marshal.FreeHGlobal(ptr1);
                Marshal.FreeHGlobal(ptr2);
            }
        }

        #region C#对应函数

        /// <summary>
        /// buffer must point to at least length bytes that stay fixed in memory for the duration of
        /// the call.
        /// </summary>
        unsafe public static bool ReadBuffer(void* buffer, int length)
        {
            return (SecurityReadBuffer(buffer, length) != 0);
        }

        unsafe public static bool WriteBuffer(void* buffer, int length)
        {
            return (SecurityWriteBuffer(buffer, length) != 0);
        }

        public static bool Login(ref ProductInfo product, string password)
        {
            return (SecurityLogin(ref product, password) != 0);
        }

        public static bool Check()
        {
            return (SecurityCheck() != 0);
        }

        public static bool SuperCheck()
        {
            return (SecuritySuperCheck() != 0);
        }

        unsafe public static bool Encrypt(void* buffer, int length)
        {
            return (SecurityEncrypt(buffer, length) != 0);
        }

        unsafe public static bool Decrypt(void* buffer, int length)
        {
            return (SecurityDecrypt(buffer, length) != 0);
        }

        public static int SecurityCheckUPdateValid(string buffer, ref int remainday)
        {
            return CheckUPdateValid(buffer, ref remainday);
        }


        /// <summary>
        /// The returned pointer is only read, never freed, so the string memory stays with the
        /// native library; a null pointer yields a null string.
        /// </summary>
        unsafe public static string GetLastCheckError()
        {
            IntPtr result = SecurityGetLastCheckError();
            string str = Marshal.PtrToStringAnsi(result);
            return str;
        }

        public static bool IsLastCheckError()
        {
            return (SecurityIsLastCheckError() != 0);
        }

        #endregion
    }
}
