/*
 * Contract for setting a tag attribute by name and looking up that attribute's Type.
 */
using System;

namespace Galbenia.Web.Script {
	public interface IDynaTag {
        void SetAttribute(string name, object value);
        Type GetAttributeType(string name);
	}
}
