/*
 * Abstract two-way mapping between type identifier strings and Type objects.
 */
using System;

namespace Galbenia.Web.Ajax.Serialization
{
    public abstract class JavaScriptTypeResolver
    {
        public abstract Type ResolveType(string id);

        public abstract string ResolveTypeId(Type type);
    }
}
