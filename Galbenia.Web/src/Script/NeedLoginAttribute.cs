/*
 * Data-free marker attribute that can be applied only to classes.
 */
using System;
using System.Web;

namespace Galbenia.Web.Script
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class NeedLoginAttribute : Attribute
    {
    }
}
