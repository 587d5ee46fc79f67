/*
 * Resolves a controller Type from its name, a default Type and the HttpRequest.
 */
using System;
using System.Web;

namespace Galbenia.Web.Script {
    public interface IScriptController {
        Type GetControllerType(string controllerName, Type defaultType, HttpRequest request);
    }
}
