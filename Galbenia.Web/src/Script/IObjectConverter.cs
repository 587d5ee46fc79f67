/*
 * Internal contract that converts an object to a requested runtime Type.
 */
using System;

namespace Galbenia.Web.Script {
	internal interface IObjectConverter {
        object ConvertObjectToType(object o, Type type);
	}
}
