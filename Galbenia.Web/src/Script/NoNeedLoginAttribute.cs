/*
 * Class-only marker attribute that declares no members or state.
 */
using System;
using System.Web;

namespace Galbenia.Web.Script
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class NoNeedLoginAttribute : Attribute
    {
    }
}
