/*
 * Holds the single print handler a product registers. Registering again replaces it, null is
 * rejected, and PrinterWebHandler is null until something registers.
 */
using System;

namespace Galbenia.Web.Common
{
    /// <summary>
    /// 云打印：产品在启动时注册 IPrinterWebHandler，没有注册时不提供云打印信息。
    /// </summary>
    public static class CloundPrinter
    {
        private static IPrinterWebHandler printerWebHandler;

        public static IPrinterWebHandler PrinterWebHandler
        {
            get { return printerWebHandler; }
        }

        public static void RegisterWebMethodHandler(IPrinterWebHandler handler)
        {
            if (handler == null)
                throw new ArgumentNullException("handler");
            printerWebHandler = handler;
        }
    }
}
