using System;
using System.Web;

namespace Galbenia.Web.Ajax {
    /// <summary>
    /// Provides a factory for creating a <see cref="IHttpHandler"/> from a request URL that uses the standard ASP.NET AJAX namespace QName convention.
    /// </summary>
    public class AjaxHandlerFactory : IHttpHandlerFactory {
        /// <summary>
        /// Path info must equal this exactly, ignoring case. For example, "/JS" matches, but "/js/"
        /// and "/js/x" do not.
        /// </summary>
        internal const string ClientProxyRequestPathInfo = "/js";

        /// <summary>
        /// Returns an instance of a <see cref="IHttpHandler"/> implementation.
        /// </summary>
        /// <param name="context">An <see cref="HttpContext"/> object that provides
        /// references to intrinsic server objects (for example, Request, Response, Session,
        /// and Server) that are used to service HTTP requests.</param>
        /// <param name="requestType">The HTTP data transfer method (GET or POST) that the
        /// client uses.</param>
        /// <param name="url">The raw URL of the requested handler.</param>
        /// <param name="pathTranslated">The physical path for the requested resource.</param>
        /// <returns>A new <see cref="IHttpHandler"/> object that processes the request.</returns>
        public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated) {
            // Checked first because the request's PathInfo is read next.
            if (context == null) {
                throw new ArgumentNullException("context");
            }

            // Only the client proxy path gets WebClientProxyHandler. Every other request,
            // including empty path info, goes to AjaxHandler.CreateHandler.
            if (IsClientProxyRequest(context.Request.PathInfo)) {
                return new WebClientProxyHandler();
            }

            return AjaxHandler.CreateHandler(context);
        }
        /// <summary>
        /// Enables a factory to reuse an existing handler instance.
        /// </summary>
        /// <param name="handler">The <see cref="IHttpHandler"/> object to reuse.</param>
        public void ReleaseHandler(IHttpHandler handler) { }

        private static bool IsClientProxyRequest(string pathInfo) {
            return String.Equals(pathInfo, ClientProxyRequestPathInfo, StringComparison.OrdinalIgnoreCase);
        }
    }
}
