// Stands in for NPOI.OpenDocFormats.openDocFormats, the library that gives the "wsd" token sent
// with every online dongle (licence) request. It is part of the licence check, so this stand-in
// always refuses: it gives no token, and the licence service refuses a request without one.
namespace NPOI.OpenDocFormats
{
    public static class openDocFormats
    {
        /// <summary>
        /// 加密锁在线验证的 wsd 标识；本替身不发放标识，返回空串
        /// </summary>
        public static string getAd()
        {
            return string.Empty;
        }
    }
}
