/*
 * Parses an expression string once into a tree of private Node objects, then evaluates that tree
 * against an IVariableHolder as often as needed. The constructor runs Parser, which first
 * tokenizes the whole text and then builds nodes by recursive descent: conditional, then the
 * binary precedence levels, then unary, then primary operands with postfix member, index and call
 * chains. Each node's Evaluate walks its children and passes their values to shared static rules
 * (ToBool, IsEmpty, Arithmetic, AreEqual, Compare, GetMember, GetIndex, Invoke). Those rules
 * decide truthiness, numeric promotion, loose equality and reflection-based access. The tree's
 * fields are readonly after construction; per-call state lives only in the variables passed in.
 * Syntax errors and evaluation errors both surface as ExpressionException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Galbenia.Expressions
{
    /// <summary>
    /// 页面表达式（${...} 中的文字）。构造时解析，语法错误在构造时抛出 <see cref="ExpressionException"/>；
    /// <see cref="Evaluate"/> 可以对不同的变量反复求值。
    /// <para>支持：数字、字符串（单引号或双引号）、true/false/null；变量；a.b 属性、a[b] 下标、a.m(x) 方法调用
    /// （变量值是 Type 时访问静态成员，如 Math.Max(a, b)）；! - not empty；* / % div mod；+ -；
    /// &lt; &gt; &lt;= &gt;= lt gt le ge；== != eq ne；&amp;&amp; || and or；条件 ?:。</para>
    /// <para>没有的变量、null 的属性都得到 null；+ 的任一边是字符串时做连接。</para>
    /// </summary>
    public class ExpressionBase
    {
        /// <summary>
        /// Kept so that ExpressionText and ToString return the text exactly as written.
        /// </summary>
        private readonly string expressionText;
        /// <summary>
        /// Never null after construction, because ParseAll either returns a node or throws.
        /// </summary>
        private readonly Node root;

        public ExpressionBase(string expressionText)
        {
            if (expressionText == null) throw new ArgumentNullException("expressionText");
            this.expressionText = expressionText;
            // Parsing happens here, so invalid text throws before the object exists and Evaluate
            // never parses again.
            this.root = new Parser(expressionText).ParseAll();
        }

        /// <summary>
        /// 表达式原文。
        /// </summary>
        public string ExpressionText
        {
            get { return expressionText; }
        }

        /// <summary>
        /// 用 variables 提供的变量求值。
        /// </summary>
        public object Evaluate(IVariableHolder variables)
        {
            // Rejected up front because VariableNode calls Exists on the holder for every variable
            // it reads.
            if (variables == null) throw new ArgumentNullException("variables");
            return root.Evaluate(variables);
        }

        /// <summary>
        /// Returns the source text rather than a rendering of the tree, so spacing and word
        /// operators such as "and" stay as written.
        /// </summary>
        public override string ToString()
        {
            return expressionText;
        }

        #region 求值规则

        /// <summary>
        /// Truthiness used by !, &amp;&amp;, || and ?:. Null and DBNull are false, and bools are
        /// themselves. A string is true only for "true", "yes" or "on" in any case, or for "1", so
        /// "0", "" and "false" are all false. Any other object, including an empty collection or an
        /// enum value, is true.
        /// </summary>
        internal static bool ToBool(object value)
        {
            if (value == null || value is DBNull) return false;
            if (value is bool) return (bool)value;
            string s = value as string;
            if (s != null)
            {
                return s.Equals("true", StringComparison.OrdinalIgnoreCase) || s == "1"
                    || s.Equals("yes", StringComparison.OrdinalIgnoreCase) || s.Equals("on", StringComparison.OrdinalIgnoreCase);
            }
            // Numbers of any type are compared through decimal, so 0, 0L and 0.0f are all false
            // and 0.5 is true.
            if (IsNumber(value)) return Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0m;
            return true;
        }

        /// <summary>
        /// Backs the empty operator. Null, DBNull, "" and an ICollection with Count 0 are empty. A
        /// whitespace string, or any object that is not an ICollection, is not empty.
        /// </summary>
        internal static bool IsEmpty(object value)
        {
            if (value == null || value is DBNull) return true;
            string s = value as string;
            if (s != null) return s.Length == 0;
            ICollection c = value as ICollection;
            if (c != null) return c.Count == 0;
            return false;
        }

        /// <summary>
        /// Counts every primitive numeric type as a number; char and bool do not count.
        /// </summary>
        private static bool IsNumber(object value)
        {
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    // The Enum check is needed because Type.GetTypeCode on an enum returns its
                    // underlying integer code.
                    return !(value is Enum);
                default:
                    return false;
            }
        }

        private static bool IsIntegral(object value)
        {
            TypeCode code = Type.GetTypeCode(value.GetType());
            // Relies on the TypeCode values from SByte through UInt64 being contiguous, so this
            // range test covers exactly the eight integer types.
            return code >= TypeCode.SByte && code <= TypeCode.UInt64 && !(value is Enum);
        }

        private static bool IsFloating(object value)
        {
            // Only double and float take the floating path; decimal values stay on the exact
            // decimal path.
            return value is double || value is float;
        }

        /// <summary>
        /// Coerces operands for arithmetic and mixed comparisons. Null and DBNull become int 0,
        /// enums become their long value, and numbers pass through unchanged. Strings are tried
        /// first as long and then as decimal, so "12" gives 12L and "1.5" gives 1.5m, while "1e3"
        /// fails because neither style allows an exponent. Anything else throws, and the message
        /// names op.
        /// </summary>
        private static object ToNumber(object value, string op)
        {
            if (value == null || value is DBNull) return 0;
            if (value is Enum) return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            if (IsNumber(value)) return value;
            string s = value as string;
            if (s != null)
            {
                long l;
                if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
                decimal d;
                if (decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out d)) return d;
            }
            throw new ExpressionException(string.Format("运算“{0}”的操作数“{1}”不是数字", op, value));
        }

        /// <summary>
        /// Chooses the result type from the operands. A + with any string operand concatenates.
        /// Otherwise the result is double if either side is float or double, integer if both are
        /// integral, and decimal in the remaining cases. Besides "+", callers pass only "-", "*",
        /// "/" and "%", which is why each default branch means %.
        /// </summary>
        internal static object Arithmetic(string op, object left, object right)
        {
            if (op == "+" && (left is string || right is string))
            {
                // Convert.ToString turns null into an empty string, so "a" + null gives "a", and 1
                // + "2" gives "12" rather than 3.
                return Convert.ToString(left, CultureInfo.CurrentCulture) + Convert.ToString(right, CultureInfo.CurrentCulture);
            }
            object a = ToNumber(left, op);
            object b = ToNumber(right, op);
            if (IsFloating(a) || IsFloating(b))
            {
                // Floating division by zero yields Infinity or NaN instead of throwing.
                double x = Convert.ToDouble(a, CultureInfo.InvariantCulture), y = Convert.ToDouble(b, CultureInfo.InvariantCulture);
                switch (op)
                {
                    case "+": return x + y;
                    case "-": return x - y;
                    case "*": return x * y;
                    case "/": return x / y;
                    default: return x % y;
                }
            }
            if (IsIntegral(a) && IsIntegral(b))
            {
                // Integer and decimal division or modulo by zero throws the runtime's
                // DivideByZeroException, not ExpressionException.
                long x = Convert.ToInt64(a, CultureInfo.InvariantCulture), y = Convert.ToInt64(b, CultureInfo.InvariantCulture);
                long r;
                switch (op)
                {
                    case "+": r = x + y; break;
                    case "-": r = x - y; break;
                    case "*": r = x * y; break;
                    case "/": r = x / y; break;
                    default: r = x % y; break;
                }
                // The result narrows back to int only when both operands were int and the result
                // fits. So 7 / 2 gives int 3, int plus long stays long, and 2147483647 + 1 gives
                // 2147483648L.
                if (r >= int.MinValue && r <= int.MaxValue && a is int && b is int) return (int)r;
                return r;
            }
            // Reached when neither side is floating and at least one is decimal, for example a
            // fractional literal. So 7 / 2.0 gives 3.5m and 1 + 0.5 gives 1.5m.
            decimal m = Convert.ToDecimal(a, CultureInfo.InvariantCulture), n = Convert.ToDecimal(b, CultureInfo.InvariantCulture);
            switch (op)
            {
                case "+": return m + n;
                case "-": return m - n;
                case "*": return m * n;
                case "/": return m / n;
                default: return m % n;
            }
        }

        /// <summary>
        /// Loose equality behind == and !=, with DBNull treated as null: two nulls are equal, and
        /// null never equals a value. Numbers compare by value across types, so 1 == 1.0 is true.
        /// An enum compares with a string by name, ignoring case, and with a number by integer
        /// value. A bool compares with a string through ToBool. A string against any other type
        /// compares invariant string forms, so 5 == "5" is true. Anything else falls back to
        /// Object.Equals.
        /// </summary>
        internal static bool AreEqual(object left, object right)
        {
            if (left is DBNull) left = null;
            if (right is DBNull) right = null;
            if (left == null || right == null) return left == null && right == null;
            if (IsNumber(left) && IsNumber(right))
                return Compare(left, right, "==") == 0;
            if (left is Enum || right is Enum)
            {
                if (left is string || right is string)
                    return string.Equals(left.ToString(), right.ToString(), StringComparison.OrdinalIgnoreCase);
                return Convert.ToInt64(left, CultureInfo.InvariantCulture) == Convert.ToInt64(right, CultureInfo.InvariantCulture);
            }
            if (left is bool && right is string || left is string && right is bool)
                return ToBool(left) == ToBool(right);
            if (left.GetType() != right.GetType() && (left is string || right is string))
                return string.Equals(Convert.ToString(left, CultureInfo.InvariantCulture), Convert.ToString(right, CultureInfo.InvariantCulture));
            return left.Equals(right);
        }

        /// <summary>
        /// Ordering behind &lt; &gt; &lt;= &gt;=; a null operand throws. Two numbers compare as
        /// double if either is floating, otherwise as decimal. Two strings compare ordinally, by
        /// char code and case-sensitive, so "10" &gt; "9" is false. A number against a non-number
        /// converts the other side with ToNumber, so 10 &gt; "9" is true. Otherwise both values
        /// must share a type that implements IComparable, such as DateTime.
        /// </summary>
        internal static int Compare(object left, object right, string op)
        {
            if (left == null || right == null)
                throw new ExpressionException(string.Format("运算“{0}”的操作数不能为 null", op));
            if (IsNumber(left) && IsNumber(right))
            {
                if (IsFloating(left) || IsFloating(right))
                    return Convert.ToDouble(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(right, CultureInfo.InvariantCulture));
                return Convert.ToDecimal(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(right, CultureInfo.InvariantCulture));
            }
            if (left is string && right is string)
                return string.CompareOrdinal((string)left, (string)right);
            if (IsNumber(left) || IsNumber(right))
            {
                object a = ToNumber(left, op), b = ToNumber(right, op);
                return Convert.ToDecimal(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(b, CultureInfo.InvariantCulture));
            }
            IComparable c = left as IComparable;
            if (c != null && left.GetType() == right.GetType()) return c.CompareTo(right);
            throw new ExpressionException(string.Format("运算“{0}”不能比较“{1}”和“{2}”", op, left.GetType().Name, right.GetType().Name));
        }

        /// <summary>
        /// IgnoreCase makes property, field and method lookups case-insensitive, so user.name finds
        /// a property called Name.
        /// </summary>
        private const BindingFlags InstanceFlags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
        private const BindingFlags StaticFlags = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;

        /// <summary>
        /// Resolution order: null or DBNull gives null, and an IPropertyGetter answers every name
        /// itself. A Type is looked up by static property, then static field, and throws if neither
        /// exists. After that come dictionary keys, then public instance properties without
        /// parameters, then instance fields, then DataRow or DataRowView columns. Because keys come
        /// first, a dictionary key "Count" shadows the dictionary's Count property, which is still
        /// reached when no such key exists.
        /// </summary>
        internal static object GetMember(object target, string name)
        {
            if (target == null || target is DBNull) return null;
            IPropertyGetter getter = target as IPropertyGetter;
            if (getter != null) return getter.GetValue(name);

            Type staticType = target as Type;
            if (staticType != null)
            {
                PropertyInfo sp = staticType.GetProperty(name, StaticFlags);
                if (sp != null) return sp.GetValue(null, null);
                FieldInfo sf = staticType.GetField(name, StaticFlags);
                if (sf != null) return sf.GetValue(null);
                throw new ExpressionException(string.Format("类型“{0}”没有静态成员“{1}”", staticType.FullName, name));
            }

            IDictionary dict = target as IDictionary;
            if (dict != null)
            {
                if (dict.Contains(name)) return dict[name];
            }

            Type type = target.GetType();
            PropertyInfo prop = type.GetProperty(name, InstanceFlags);
            // Indexers such as this[] are skipped, so only plain properties are read here.
            if (prop != null && prop.GetIndexParameters().Length == 0) return prop.GetValue(target, null);
            FieldInfo field = type.GetField(name, InstanceFlags);
            if (field != null) return field.GetValue(target);

            System.Data.DataRow row = target as System.Data.DataRow;
            if (row != null && row.Table.Columns.Contains(name)) return row[name];
            System.Data.DataRowView rowView = target as System.Data.DataRowView;
            if (rowView != null && rowView.Row.Table.Columns.Contains(name)) return rowView[name];

            // A dictionary that has neither the key nor a matching member gives null, like a
            // missing variable; any other unresolved name throws.
            if (dict != null) return null;
            throw new ExpressionException(string.Format("类型“{0}”没有属性“{1}”", type.FullName, name));
        }

        /// <summary>
        /// Arrays and strings convert the index with Convert.ToInt32, and a string index returns a
        /// char. A dictionary returns null for a missing key, and an IList needs a numeric index.
        /// Out-of-range positions throw from the runtime.
        /// </summary>
        internal static object GetIndex(object target, object index)
        {
            if (target == null || target is DBNull) return null;
            Array array = target as Array;
            if (array != null) return array.GetValue(Convert.ToInt32(index, CultureInfo.InvariantCulture));
            string s = target as string;
            if (s != null) return s[Convert.ToInt32(index, CultureInfo.InvariantCulture)];
            IDictionary dict = target as IDictionary;
            if (dict != null) return dict.Contains(index) ? dict[index] : null;
            IList list = target as IList;
            if (list != null && index != null && IsNumber(index)) return list[Convert.ToInt32(index, CultureInfo.InvariantCulture)];
            // Dictionaries are handled earlier, so this fallback makes obj['Name'] on an ordinary
            // object read the same as obj.Name.
            if (index is string) return GetMember(target, (string)index);
            // Uses the first public one-parameter indexer in reflection order; if its argument
            // cannot be converted, ConvertArg throws.
            foreach (PropertyInfo p in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                ParameterInfo[] ps = p.GetIndexParameters();
                if (ps.Length == 1)
                    return p.GetValue(target, new object[] { ConvertArg(index, ps[0].ParameterType) });
            }
            throw new ExpressionException(string.Format("类型“{0}”不能使用下标", target.GetType().FullName));
        }

        /// <summary>
        /// A Type target calls static methods with no instance, as in Math.Max(a, b); any other
        /// target calls instance methods on its runtime type. Candidates must match the name,
        /// ignoring case, and have exactly as many parameters as arguments, with no optional or
        /// params expansion. The first method in GetMethods order whose arguments all convert is
        /// invoked, with no best-match ranking. Exceptions from the called method arrive wrapped in
        /// TargetInvocationException.
        /// </summary>
        internal static object Invoke(object target, string name, object[] args)
        {
            if (target == null || target is DBNull)
                throw new ExpressionException(string.Format("不能在 null 上调用方法“{0}”", name));
            Type staticType = target as Type;
            Type type = staticType ?? target.GetType();
            BindingFlags flags = staticType != null ? StaticFlags : InstanceFlags;

            foreach (MethodInfo method in type.GetMethods(flags))
            {
                if (!string.Equals(method.Name, name, StringComparison.OrdinalIgnoreCase)) continue;
                ParameterInfo[] ps = method.GetParameters();
                if (ps.Length != args.Length) continue;
                object[] converted = new object[args.Length];
                bool ok = true;
                // Stops at the first argument that fails to convert; the partly filled array is
                // then discarded and the next method is tried.
                for (int i = 0; i < args.Length && ok; i++)
                {
                    ok = TryConvertArg(args[i], ps[i].ParameterType, out converted[i]);
                }
                if (ok) return method.Invoke(staticType != null ? null : target, converted);
            }
            throw new ExpressionException(string.Format("类型“{0}”没有可用 {1} 个参数调用的方法“{2}”", type.FullName, args.Length, name));
        }

        /// <summary>
        /// Throwing form of TryConvertArg, used when an indexer has only one candidate.
        /// </summary>
        private static object ConvertArg(object value, Type type)
        {
            object result;
            if (!TryConvertArg(value, type, out result))
                throw new ExpressionException(string.Format("不能把“{0}”转换为“{1}”", value, type.Name));
            return result;
        }

        /// <summary>
        /// Null fits reference types and Nullable&lt;T&gt; but no other value type, and a value
        /// that is already an instance of the type passes through unchanged. Enums accept a name,
        /// ignoring case, or an integral value. Other IConvertible targets accept numbers, strings,
        /// bools and chars through Convert.ChangeType with the invariant culture. Format, cast and
        /// overflow errors become false, so 300 for a byte parameter or "abc" for an int moves
        /// Invoke on to the next overload.
        /// </summary>
        private static bool TryConvertArg(object value, Type type, out object result)
        {
            result = null;
            if (value == null) return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            if (type.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }
            // Unwraps Nullable<T>, so an int? parameter is converted as int.
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (t.IsEnum)
                {
                    result = value is string ? Enum.Parse(t, (string)value, true) : Enum.ToObject(t, value);
                    return true;
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(t) && t != typeof(object))
                {
                    // Numbers only widen or narrow between numbers; a string must parse.
                    if (IsNumber(value) || value is string || value is bool || value is char)
                    {
                        result = Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
                        return true;
                    }
                }
            }
            catch (FormatException)
            {
            }
            catch (InvalidCastException)
            {
            }
            catch (OverflowException)
            {
            }
            return false;
        }

        #endregion

        #region 语法树

        /// <summary>
        /// Base of the parse tree. Each node evaluates its children again on every call and caches
        /// nothing.
        /// </summary>
        private abstract class Node
        {
            public abstract object Evaluate(IVariableHolder variables);
        }

        private sealed class ConstantNode : Node
        {
            private readonly object value;

            public ConstantNode(object value)
            {
                this.value = value;
            }

            public override object Evaluate(IVariableHolder variables)
            {
                return value;
            }
        }

        private sealed class VariableNode : Node
        {
            public readonly string Name;

            public VariableNode(string name)
            {
                this.Name = name;
            }

            public override object Evaluate(IVariableHolder variables)
            {
                // A missing variable evaluates to null without GetVariable being called.
                return variables.Exists(Name) ? variables.GetVariable(Name) : null;
            }
        }

        private sealed class MemberNode : Node
        {
            private readonly Node target;
            public readonly string Name;

            public MemberNode(Node target, string name)
            {
                this.target = target;
                this.Name = name;
            }

            public override object Evaluate(IVariableHolder variables)
            {
                // When the target is null, GetMember returns null, so a.b.c gives null when a is
                // not defined.
                return GetMember(target.Evaluate(variables), Name);
            }
        }

        private sealed class IndexNode : Node
        {
            private readonly Node target, index;

            public IndexNode(Node target, Node index)
            {
                this.target = target;
                this.index = index;
            }

            public override object Evaluate(IVariableHolder variables)
            {
                // The target is evaluated before the index, and both are evaluated even when the
                // target turns out null.
                return GetIndex(target.Evaluate(variables), index.Evaluate(variables));
            }
        }

        private sealed class CallNode : Node
        {
            private readonly Node target;
            private readonly string name;
            private readonly List<Node> args;

            public CallNode(Node target, string name, List<Node> args)
            {
                this.target = target;
                this.name = name;
                this.args = args;
            }

            public override object Evaluate(IVariableHolder variables)
            {
                // The target and then each argument, left to right, are evaluated before Invoke. A
                // null target throws here, whereas member access on null only gives null.
                object t = target.Evaluate(variables);
                object[] values = new object[args.Count];
                for (int i = 0; i < values.Length; i++) values[i] = args[i].Evaluate(variables);
                return Invoke(t, name, values);
            }
        }

        private sealed class UnaryNode : Node
        {
            private readonly string op;
            private readonly Node operand;

            public UnaryNode(string op, Node operand)
            {
                this.op = op;
                this.operand = operand;
            }

            public override object Evaluate(IVariableHolder variables)
            {
                object v = operand.Evaluate(variables);
                switch (op)
                {
                    case "!": return !ToBool(v);
                    case "empty": return IsEmpty(v);
                    // Negation is computed as 0 - v so it follows Arithmetic's type rules: -5
                    // stays int, -"3" gives long -3, and -null gives int 0.
                    default: return Arithmetic("-", 0, v);
                }
            }
        }

        private sealed class BinaryNode : Node
        {
            private readonly string op;
            private readonly Node left, right;

            public BinaryNode(string op, Node left, Node right)
            {
                this.op = op;
                this.left = left;
                this.right = right;
            }

            public override object Evaluate(IVariableHolder variables)
            {
                // && and || only evaluate the right side when it decides the result.
                if (op == "&&") return ToBool(left.Evaluate(variables)) && ToBool(right.Evaluate(variables));
                // The result is always a bool rather than an operand's value, so x || 'y' gives
                // true, not 'y'.
                if (op == "||") return ToBool(left.Evaluate(variables)) || ToBool(right.Evaluate(variables));

                // Every other operator evaluates both sides, left first, before applying the
                // operation.
                object a = left.Evaluate(variables);
                object b = right.Evaluate(variables);
                switch (op)
                {
                    case "==": return AreEqual(a, b);
                    case "!=": return !AreEqual(a, b);
                    case "<": return Compare(a, b, op) < 0;
                    case ">": return Compare(a, b, op) > 0;
                    case "<=": return Compare(a, b, op) <= 0;
                    case ">=": return Compare(a, b, op) >= 0;
                    default: return Arithmetic(op, a, b);
                }
            }
        }

        private sealed class ConditionalNode : Node
        {
            private readonly Node test, whenTrue, whenFalse;

            public ConditionalNode(Node test, Node whenTrue, Node whenFalse)
            {
                this.test = test;
                this.whenTrue = whenTrue;
                this.whenFalse = whenFalse;
            }

            public override object Evaluate(IVariableHolder variables)
            {
                // Only the chosen branch is evaluated, so the branch not taken may refer to
                // missing members without failing.
                return ToBool(test.Evaluate(variables)) ? whenTrue.Evaluate(variables) : whenFalse.Evaluate(variables);
            }
        }

        #endregion

        #region 解析

        private enum TokenKind { Number, String, Identifier, Operator, End }

        /// <summary>
        /// For word operators Text holds the normalized symbol (and becomes &amp;&amp;). Value
        /// holds a parsed literal. Position is the zero-based offset that error messages report
        /// plus one.
        /// </summary>
        private struct Token
        {
            public TokenKind Kind;
            public string Text;
            public object Value;
            public int Position;
        }

        /// <summary>
        /// Tokenizes the whole text in the constructor, then index walks the token list. The list
        /// always ends with an End token, and no parse step advances past a token of that kind, so
        /// Current stays within range.
        /// </summary>
        private sealed class Parser
        {
            /// <summary>
            /// Maps words to symbols so the parser handles only symbols. Matching is
            /// case-sensitive, so AND is an ordinary identifier, and these words cannot be used as
            /// variable names. The word empty maps to itself and works only as a prefix.
            /// </summary>
            private static readonly Dictionary<string, string> WordOperators = new Dictionary<string, string>
            {
                { "and", "&&" }, { "or", "||" }, { "not", "!" }, { "eq", "==" }, { "ne", "!=" },
                { "lt", "<" }, { "gt", ">" }, { "le", "<=" }, { "ge", ">=" }, { "div", "/" }, { "mod", "%" },
                { "empty", "empty" }
            };

            /// <summary>
            /// Two-character operators come before their one-character prefixes, so "&lt;=" is
            /// never read as "&lt;" followed by "=". A lone "=" or "&amp;" matches nothing and is
            /// rejected as unrecognized.
            /// </summary>
            private static readonly string[] Operators =
            {
                "&&", "||", "==", "!=", "<=", ">=", "<", ">", "+", "-", "*", "/", "%", "!", "?", ":", "(", ")", "[", "]", ".", ","
            };

            private readonly string text;
            private readonly List<Token> tokens = new List<Token>();
            private int index;

            public Parser(string text)
            {
                this.text = text;
                Tokenize();
            }

            public Node ParseAll()
            {
                Node node = ParseConditional();
                // Requires all input to be consumed: "a b" parses a, then fails at b.
                if (Current.Kind != TokenKind.End) throw Error("多余的内容");
                return node;
            }

            private Token Current
            {
                get { return tokens[index]; }
            }

            private bool IsOp(string op)
            {
                return Current.Kind == TokenKind.Operator && Current.Text == op;
            }

            private void Expect(string op)
            {
                if (!IsOp(op)) throw Error("应为“" + op + "”");
                index++;
            }

            private ExpressionException Error(string message)
            {
                // The reported position is the one-based character offset of the current token.
                return new ExpressionException(string.Format("表达式“{0}”第 {1} 个字符处{2}", text, Current.Position + 1, message));
            }

            /// <summary>
            /// Lowest precedence level. Both branches recurse into ParseConditional, so a ? b : c ?
            /// d : e groups as a ? b : (c ? d : e). The test is parsed at the binary level, so a
            /// nested conditional test needs parentheses.
            /// </summary>
            private Node ParseConditional()
            {
                Node test = ParseBinary(0);
                if (!IsOp("?")) return test;
                index++;
                Node whenTrue = ParseConditional();
                Expect(":");
                Node whenFalse = ParseConditional();
                return new ConditionalNode(test, whenTrue, whenFalse);
            }

            /// <summary>
            /// Ordered from lowest to highest precedence; index 0 is ||, and ParseBinary's level is
            /// an index into this array.
            /// </summary>
            private static readonly string[][] Levels =
            {
                new[] { "||" }, new[] { "&&" }, new[] { "==", "!=" }, new[] { "<", ">", "<=", ">=" }, new[] { "+", "-" }, new[] { "*", "/", "%" }
            };

            /// <summary>
            /// Each level reads operands at the next higher level and loops, which makes the
            /// operators left-associative. So 10 - 3 - 2 is (10 - 3) - 2 = 5, and 1 + 2 * 3 gives 7
            /// because the * level consumes 2 * 3 first.
            /// </summary>
            private Node ParseBinary(int level)
            {
                if (level == Levels.Length) return ParseUnary();
                Node left = ParseBinary(level + 1);
                while (Current.Kind == TokenKind.Operator && Array.IndexOf(Levels[level], Current.Text) >= 0)
                {
                    string op = Current.Text;
                    index++;
                    left = new BinaryNode(op, left, ParseBinary(level + 1));
                }
                return left;
            }

            private Node ParseUnary()
            {
                // The "empty" and "not" words reach here already normalized by the tokenizer.
                if (IsOp("!") || IsOp("-") || IsOp("empty"))
                {
                    string op = Current.Text;
                    index++;
                    // Prefix operators recurse, so !!a and - -a work. Unary binds tighter than
                    // every binary operator but looser than postfix, so -a.b negates a.b.
                    return new UnaryNode(op, ParseUnary());
                }
                return ParsePostfix(ParsePrimary());
            }

            /// <summary>
            /// Loops so chains such as a.b[0].c(x) build left to right, each step wrapping the node
            /// built so far.
            /// </summary>
            private Node ParsePostfix(Node node)
            {
                while (true)
                {
                    if (IsOp("."))
                    {
                        index++;
                        // The name after a dot must be an identifier token, so a.empty, a.and or
                        // a.0 fails here.
                        if (Current.Kind != TokenKind.Identifier) throw Error("应为成员名");
                        string name = Current.Text;
                        index++;
                        if (IsOp("("))
                            node = new CallNode(node, name, ParseArguments());
                        else
                            node = new MemberNode(node, name);
                    }
                    else if (IsOp("["))
                    {
                        index++;
                        // The index is a full expression, so a[b ? 0 : 1] is allowed.
                        Node idx = ParseConditional();
                        Expect("]");
                        node = new IndexNode(node, idx);
                    }
                    else
                    {
                        return node;
                    }
                }
            }

            /// <summary>
            /// An empty pair of parentheses gives an empty list. A trailing comma fails in
            /// ParsePrimary because ")" cannot start an operand.
            /// </summary>
            private List<Node> ParseArguments()
            {
                Expect("(");
                List<Node> args = new List<Node>();
                if (!IsOp(")"))
                {
                    args.Add(ParseConditional());
                    while (IsOp(","))
                    {
                        index++;
                        args.Add(ParseConditional());
                    }
                }
                Expect(")");
                return args;
            }

            private Node ParsePrimary()
            {
                Token t = Current;
                switch (t.Kind)
                {
                    case TokenKind.Number:
                    case TokenKind.String:
                        index++;
                        return new ConstantNode(t.Value);
                    case TokenKind.Identifier:
                        index++;
                        // The keywords are case-sensitive, so True is read as a variable named
                        // True.
                        if (t.Text == "true") return new ConstantNode(true);
                        if (t.Text == "false") return new ConstantNode(false);
                        if (t.Text == "null") return new ConstantNode(null);
                        return new VariableNode(t.Text);
                    case TokenKind.Operator:
                        if (t.Text == "(")
                        {
                            index++;
                            Node inner = ParseConditional();
                            Expect(")");
                            return inner;
                        }
                        break;
                }
                // Distinguishes running out of input from meeting a token that cannot start an
                // operand.
                throw Error(t.Kind == TokenKind.End ? "表达式不完整" : "不应有“" + t.Text + "”");
            }

            /// <summary>
            /// Whitespace between tokens is skipped. Numbers have no sign or exponent; a sign is
            /// parsed separately as unary minus.
            /// </summary>
            private void Tokenize()
            {
                int i = 0;
                while (true)
                {
                    while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
                    Token token = new Token { Position = i };
                    if (i >= text.Length)
                    {
                        token.Kind = TokenKind.End;
                        token.Text = string.Empty;
                        tokens.Add(token);
                        return;
                    }
                    char c = text[i];
                    if (char.IsDigit(c))
                    {
                        int start = i;
                        while (i < text.Length && char.IsDigit(text[i])) i++;
                        bool isDecimal = false;
                        // A fraction needs a digit after the dot, so "1." gives the number 1
                        // followed by a "." operator, and ".5" starts with an operator.
                        if (i + 1 < text.Length && text[i] == '.' && char.IsDigit(text[i + 1]))
                        {
                            isDecimal = true;
                            i++;
                            while (i < text.Length && char.IsDigit(text[i])) i++;
                        }
                        string number = text.Substring(start, i - start);
                        token.Kind = TokenKind.Number;
                        token.Text = number;
                        if (isDecimal)
                        {
                            // Fractional literals become decimal, so 0.1 is exactly 0.1m and no
                            // literal ever produces a double.
                            token.Value = decimal.Parse(number, CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            long l = long.Parse(number, CultureInfo.InvariantCulture);
                            // Integers that fit in int become int, and larger ones such as
                            // 3000000000 become long. Digits beyond long's range make long.Parse
                            // throw OverflowException.
                            token.Value = l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
                        }
                    }
                    else if (c == '\'' || c == '"')
                    {
                        // Either quote character opens a string, and only the same character
                        // closes it, so 'say "hi"' needs no escapes.
                        StringBuilder sb = new StringBuilder();
                        i++;
                        while (true)
                        {
                            if (i >= text.Length) throw new ExpressionException(string.Format("表达式“{0}”的字符串没有结束", text));
                            char ch = text[i++];
                            if (ch == c) break;
                            // Only \n, \r and \t have special meanings; any other escaped
                            // character is kept as is, so \' gives ' and \\ gives \. A backslash
                            // as the last character is appended and then fails as unterminated.
                            if (ch == '\\' && i < text.Length)
                            {
                                char e = text[i++];
                                switch (e)
                                {
                                    case 'n': sb.Append('\n'); break;
                                    case 'r': sb.Append('\r'); break;
                                    case 't': sb.Append('\t'); break;
                                    default: sb.Append(e); break;
                                }
                            }
                            else
                            {
                                sb.Append(ch);
                            }
                        }
                        token.Kind = TokenKind.String;
                        token.Value = sb.ToString();
                        // Text holds the decoded content so that error messages show it.
                        token.Text = token.Value.ToString();
                    }
                    else if (char.IsLetter(c) || c == '_' || c == '$' || c == '@')
                    {
                        // @ is allowed only as the first character of an identifier, while _ and $
                        // may appear anywhere in it.
                        int start = i;
                        i++;
                        while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '$')) i++;
                        string word = text.Substring(start, i - start);
                        string op;
                        // Word operators are recognized only as whole words, so "order" is an
                        // identifier even though it starts with "or".
                        if (WordOperators.TryGetValue(word, out op))
                        {
                            token.Kind = TokenKind.Operator;
                            token.Text = op;
                        }
                        else
                        {
                            token.Kind = TokenKind.Identifier;
                            token.Text = word;
                        }
                    }
                    else
                    {
                        string found = null;
                        foreach (string op in Operators)
                        {
                            // Compares the operator against the text at offset i. Near the end of
                            // the text the compared lengths differ, so a final "&" does not match
                            // "&&".
                            if (string.CompareOrdinal(text, i, op, 0, op.Length) == 0)
                            {
                                found = op;
                                break;
                            }
                        }
                        if (found == null)
                            throw new ExpressionException(string.Format("表达式“{0}”第 {1} 个字符“{2}”无法识别", text, i + 1, c));
                        token.Kind = TokenKind.Operator;
                        token.Text = found;
                        // Advances by the matched length so that a two-character operator is
                        // consumed in one step.
                        i += found.Length;
                    }
                    tokens.Add(token);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// 表达式解析或求值出错。
    /// </summary>
    [Serializable]
    public class ExpressionException : Exception
    {
        /// <summary>
        /// Parser errors put the expression text and the one-based position into the message;
        /// evaluation errors name the operator, member or type involved.
        /// </summary>
        public ExpressionException(string message)
            : base(message)
        {
        }
    }
}
