/*
 * Value kinds with Default as zero; within this namespace the name ValueType resolves to this
 * enum, not System.ValueType.
 */
using System;

namespace Galbenia.Web.Script.UI {
    public enum ValueType {
        Default, String, Number, Boolean, Date
    }
}
