/*
 * Validates objects against rules for their type and renders the matching client-side validation
 * script. For each type, a tree of ValidationNode (server) or ValidatorScriptNode (script) is
 * built once. The tree comes from the ValidationRule registered for that type, or, when none is
 * registered, from reflecting over public instance properties and fields and their
 * ValidatorAttribute annotations. Trees and scripts are cached under a lock. Non-primitive members
 * and collection element types are walked recursively, and a set of the types on the current path
 * rejects circular references. A rule registered after a type is cached does not change its cached
 * tree or script.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Text;

using Galbenia.Common;

namespace Galbenia.Web.Validation
{
    using Validators;

    public static class ValidationManager
    {
        #region Validation

        private const string cCircularReference = "处理验证类“{0}”时检测到循环引用";
        /// <summary>
        /// Maps a target Type to its ValidationRule. Hashtable.Synchronized serializes concurrent
        /// registrations.
        /// </summary>
        private static Hashtable validationRuleMap = Hashtable.Synchronized(new Hashtable());

        /// <summary>
        /// One rule per target type: registering again for the same type replaces the earlier rule.
        /// </summary>
        public static void RegisterValidationRule(ValidationRule rule)
        {
            validationRuleMap[rule.TargetType] = rule;
        }
        public static void RegisterValidationRules(params ValidationRule[] rules)
        {
            foreach (ValidationRule rule in rules)
                RegisterValidationRule(rule);
        }

        private static object validationNodeCacheLock = new object();
        /// <summary>
        /// Keyed by full type name plus tag. Reads and writes both happen under
        /// validationNodeCacheLock.
        /// </summary>
        private static Hashtable validationNodeCache = new Hashtable();

        public static ValidationResults Validate(Type targetType, object target)
        {
            return Validate(targetType, target, null);
        }

        public static ValidationResults Validate(Type targetType, object target, string tag)
        {
            ValidationResults validationResults = new ValidationResults();
            Validate(targetType, target, tag, validationResults);
            return validationResults;
        }

        /// <summary>
        /// The tree is built and cached inside the lock, so concurrent first calls for one key
        /// build it once, and validation itself runs outside the lock. A registered rule wins over
        /// reflection. A null tag adds nothing to the key, so a null tag and an empty tag share one
        /// cache entry. Results are appended to the caller's ValidationResults.
        /// </summary>
        public static void Validate(Type targetType, object target, string tag, ValidationResults validationResults)
        {
            if (null == targetType) throw new ArgumentNullException("targetType");
            if (null == validationResults) throw new ArgumentNullException("validationResults");

            ValidationNode node;
            string key;
            lock (validationNodeCacheLock)
            {
                key = targetType.FullName + tag;
                node = (ValidationNode)validationNodeCache[key];
                if (node == null)
                {
                    node = new ValidationNode(new ObjectValueAccess(), tag);

                    if (!DoPrepareFromRule(targetType, node, new Hashtable()))   // 声明方式
                        DoPrepareNode(targetType, node, new Hashtable());        // 反射方式

                    validationNodeCache[key] = node;
                }
            }

            node.Validate(target, null, validationResults);
        }

        /// <summary>
        /// Returns false when no rule is registered for the type, so the caller falls back to
        /// reflection. Otherwise it adds the rule's validators to parent and one child node per
        /// child rule, tagged with the dotted path: parent tag "order" and child "Lines" give
        /// "order.Lines". Non-primitive child values recurse into their own registered rules only,
        /// and types without a rule add nothing here. A collection gets an extra
        /// EnumerableValueAccess node that holds the element type's rules.
        /// </summary>
        private static bool DoPrepareFromRule(Type targetType, ValidationNode parent, Hashtable typesInUse)
        {
            ValidationRule rule = (ValidationRule)validationRuleMap[targetType];
            if (rule == null)
                return false;

            // The check comes before Add. A type already on the path, such as A containing B
            // containing A, would otherwise recurse forever.
            CheckCircularReference(targetType, typesInUse);
            typesInUse.Add(targetType, null);
            try
            {
                DoPrepareFromOneRule(targetType, parent, rule);

                // At the root without a tag this is null, so top-level child tags are just the
                // rule names.
                string parentTag = parent.Tag;
                foreach (ValidationRule childRule in rule.ChildRules)
                {
                    string tag = childRule.Name;
                    if (parentTag != null)
                        tag = parentTag + '.' + tag;

                    Type childType = childRule.ValueAccess.ValueType;
                    ValidationNode childNode = new ValidationNode(childRule.ValueAccess, tag);
                    parent.AddChild(childNode);
                    DoPrepareFromOneRule(childType, childNode, childRule);
                    if (!ReflectionUtils.IsPrimitiveType(childType))
                    {
                        if (childType.IsArray || typeof(IEnumerable).IsAssignableFrom(childType))
                        {
                            Type itemType = ReflectionUtils.GetArrayElementType(childType);
                            if (itemType != null)
                            {
                                ValueAccess valueAccess = new EnumerableValueAccess();
                                ValidationNode node = new ValidationNode(valueAccess, tag);
                                childNode.AddChild(node);

                                DoPrepareFromRule(itemType, node, typesInUse);
                            }
                        }
                        else
                        {
                            DoPrepareFromRule(childType, childNode, typesInUse);
                        }
                    }
                }
            }
            finally
            {
                // Removing the type in finally lets sibling members use the same type without
                // being treated as circular, even after an exception.
                typesInUse.Remove(targetType);
            }

            return true;
        }

        /// <summary>
        /// Creates one validator per attribute and always overwrites its Tag with the node's tag.
        /// The reflection path instead keeps a non-empty Tag set by the attribute.
        /// </summary>
        private static void DoPrepareFromOneRule(Type targetType, ValidationNode node, ValidationRule rule)
        {
            Validator validator;
            foreach (ValidatorAttribute validatorAttribute in rule.ValidatorAttributes)
            {
                validator = validatorAttribute.CreateValidator(targetType);
                validator.Tag = node.Tag;
                node.AddValidator(validator);
            }
        }

        /// <summary>
        /// Throws InvalidOperationException naming the type when it is already being processed
        /// higher up in the same walk.
        /// </summary>
        private static void CheckCircularReference(Type targetType, Hashtable typesInUse)
        {
            if (typesInUse.ContainsKey(targetType))
                throw new InvalidOperationException(string.Format(cCircularReference, targetType.FullName));
        }

        /// <summary>
        /// Reflection path. It first attaches validators declared on the type itself. A collection
        /// type then gets one child node that shares the parent's tag and recurses into the element
        /// type. Any other type has each public instance property and field visited.
        /// </summary>
        private static void DoPrepareNode(Type targetType, ValidationNode parent, Hashtable typesInUse)
        {
            CheckCircularReference(targetType, typesInUse);
            typesInUse.Add(targetType, null);
            try
            {
                // The type itself is passed as the MemberInfo, so class-level ValidatorAttribute
                // entries become validators on parent.
                DoPrepareNodeForOneMember(targetType, targetType, parent);

                if (targetType.IsArray || typeof(IEnumerable).IsAssignableFrom(targetType))
                {
                    Type itemType = ReflectionUtils.GetArrayElementType(targetType);
                    if (itemType != null)
                    {
                        ValueAccess valueAccess = new EnumerableValueAccess();
                        ValidationNode itemNode = new ValidationNode(valueAccess, parent.Tag);
                        parent.AddChild(itemNode);

                        DoPrepareNode(itemType, itemNode, typesInUse);
                    }
                    // A collection's own properties and fields are not walked, only its element
                    // type.
                    return;
                }

                BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.Instance;

                PropertyInfo[] ps = targetType.GetProperties(bindingFlags);
                foreach (PropertyInfo p in ps)
                    DoPrepareNodeForMember(parent, p, p.PropertyType, new PropertyValueAccess(p), typesInUse);

                FieldInfo[] fs = targetType.GetFields(bindingFlags);
                foreach (FieldInfo f in fs)
                    DoPrepareNodeForMember(parent, f, f.FieldType, new FieldValueAccess(f), typesInUse);
            }
            finally
            {
                typesInUse.Remove(targetType);
            }
        }

        /// <summary>
        /// Members marked ScriptIgnore, including by inheritance, are skipped. A node is created
        /// only when the member is non-primitive, so it may hold nested validation, or when it
        /// carries validators. Plain primitive members add nothing. Tags follow the dotted path,
        /// for example "Address.City". Validator attributes are looked up without inheritance.
        /// </summary>
        private static void DoPrepareNodeForMember(ValidationNode parent, MemberInfo member, Type memberType, ValueAccess valueAccess, Hashtable typesInUse)
        {
            if (member.IsDefined(typeof(Ajax.ScriptIgnoreAttribute), true)) return;

            bool isPrimitive = ReflectionUtils.IsPrimitiveType(memberType);

            object[] attributes = member.GetCustomAttributes(typeof(ValidatorAttribute), false);

            ValidationNode node = null;
            if (!isPrimitive || attributes.Length > 0)
            {
                string tag = member.Name;
                if (parent.Tag != null)
                    tag = parent.Tag + '.' + tag;

                node = new ValidationNode(valueAccess, tag);
                parent.AddChild(node);
            }

            if (node != null)
            {
                DoPrepareNodeForOneMember(memberType, node, attributes);
                if (!isPrimitive)
                    DoPrepareNode(memberType, node, typesInUse);
            }
        }

        private static void DoPrepareNodeForOneMember(MemberInfo member, Type memberType, ValidationNode node)
        {
            DoPrepareNodeForOneMember(memberType, node, member.GetCustomAttributes(typeof(ValidatorAttribute), false));
        }

        /// <summary>
        /// A Tag already set on the created validator is kept, and only an empty one takes the
        /// node's tag.
        /// </summary>
        private static void DoPrepareNodeForOneMember(Type memberType, ValidationNode node, object[] attributes)
        {
            Validator validator;
            foreach (ValidatorAttribute attribute in attributes)
            {
                validator = attribute.CreateValidator(memberType);
                if (string.IsNullOrEmpty(validator.Tag))
                    validator.Tag = node.Tag;
                node.AddValidator(validator);
            }
        }

        /// <summary>
        /// Validates one parameter value directly with its own ValidatorAttribute entries, without
        /// building or caching a tree, and reports through hasValidation whether there were any.
        /// The Tag falls back to the parameter name. Members of the parameter's type are not
        /// walked.
        /// </summary>
        public static void Validate(ParameterInfo parameter, object value, ValidationResults results, out bool hasValidation)
        {
            object[] attributes = parameter.GetCustomAttributes(typeof(ValidatorAttribute), false);
            hasValidation = attributes.Length > 0;
            if (hasValidation)
            {
                Type targetType = parameter.ParameterType;
                Validator validator;
                foreach (ValidatorAttribute attribute in attributes)
                {
                    validator = attribute.CreateValidator(targetType);
                    if (string.IsNullOrEmpty(validator.Tag))
                        validator.Tag = parameter.Name;
                    validator.Validate(value, results);
                }
            }
        }

        #endregion

        #region Script

        /// <summary>
        /// Keyed by full type name only. A stored null records that the type has no validation, so
        /// it is not rebuilt on later calls.
        /// </summary>
        private static object validationScriptCacheLock = new object();
        private static Hashtable validationScriptCache = new Hashtable();

        public static string RenderScript(Type targetType)
        {
            string script;
            RenderScript(targetType, out script, Ajax.JavaScriptSerializer.CreateInstance());
            return script;
        }
        /// <summary>
        /// Builds once per type under the lock: a registered rule first, reflection otherwise. The
        /// root node has a null name and is its own Root. The serializer given on the first call
        /// for a type shapes the cached text, and later calls reuse that text whatever serializer
        /// they pass. Returns true only when some validator produced script.
        /// </summary>
        internal static bool RenderScript(Type targetType, out string script, Ajax.JavaScriptSerializer serializer)
        {
            if (null == targetType) throw new ArgumentNullException("targetType");

            lock (validationScriptCacheLock)
            {
                string key = targetType.FullName;
                if (!validationScriptCache.ContainsKey(key))
                {
                    ValidatorScriptNode node = new ValidatorScriptNode(null);
                    node.Root = node;

                    if (!DoRenderScriptFromRule(targetType, node, new Hashtable()))   // 声明方式
                        DoRenderScript(targetType, node, new Hashtable());        // 反射方式

                    if (node.HasValidation)
                    {
                        StringBuilder sb = new StringBuilder();
                        node.Render(sb, serializer);
                        script = sb.ToString();
                    }
                    else
                        script = null;

                    validationScriptCache[key] = script;
                }
                else
                    script = (string)validationScriptCache[key];
            }

            return script != null;
        }
        /// <summary>
        /// Renders a given rule under the name dataField without caching and without looking up
        /// rules registered for child types. Child rules come only from the rule's own ChildRules.
        /// </summary>
        internal static bool RenderScriptFromRule(string dataField, ValidationRule rule, out string script, Ajax.JavaScriptSerializer serializer)
        {
            if (null == rule) throw new ArgumentNullException("rule");

            ValidatorScriptNode node = new ValidatorScriptNode(dataField);
            node.Root = node;

            DoRenderScriptFromRule(node, rule);

            if (node.HasValidation)
            {
                StringBuilder sb = new StringBuilder();
                node.Render(sb, serializer);
                script = sb.ToString();
                return true;
            }
            else
            {
                script = null;
                return false;
            }
        }

        /// <summary>
        /// Script counterpart of DoPrepareFromRule, with the same lookup, recursion and circular
        /// check. Child nodes carry only the member name, not a dotted path. A collection's element
        /// rules go onto the child node itself rather than onto an extra item node.
        /// </summary>
        private static bool DoRenderScriptFromRule(Type targetType, ValidatorScriptNode parent, Hashtable typesInUse)
        {
            ValidationRule rule = (ValidationRule)validationRuleMap[targetType];
            if (rule == null)
                return false;

            CheckCircularReference(targetType, typesInUse);
            typesInUse.Add(targetType, null);
            try
            {
                DoRenderScriptFromOneRule(parent, rule);

                foreach (ValidationRule childRule in rule.ChildRules)
                {
                    ValidatorScriptNode childNode = new ValidatorScriptNode(childRule.Name);
                    parent.AddChild(childNode);
                    DoRenderScriptFromOneRule(childNode, childRule);
                    Type childType = childRule.ValueAccess.ValueType;
                    if (!ReflectionUtils.IsPrimitiveType(childType))
                    {
                        if (childType.IsArray || typeof(IEnumerable).IsAssignableFrom(childType))
                        {
                            Type itemType = ReflectionUtils.GetArrayElementType(childType);
                            if (itemType != null)
                                DoRenderScriptFromRule(itemType, childNode, typesInUse);
                        }
                        else
                        {
                            DoRenderScriptFromRule(childType, childNode, typesInUse);
                        }
                    }
                }
            }
            finally
            {
                typesInUse.Remove(targetType);
            }

            return true;
        }

        /// <summary>
        /// Walks only the rule's own tree, with no type lookup and no circular check.
        /// </summary>
        private static void DoRenderScriptFromRule(ValidatorScriptNode node, ValidationRule rule)
        {
            DoRenderScriptFromOneRule(node, rule);

            foreach (ValidationRule childRule in rule.ChildRules)
            {
                ValidatorScriptNode childNode = new ValidatorScriptNode(childRule.Name);
                node.AddChild(childNode);
                DoRenderScriptFromRule(childNode, childRule);
            }
        }

        /// <summary>
        /// Attributes whose RenderScript returns null have no client-side form and are left out.
        /// </summary>
        private static void DoRenderScriptFromOneRule(ValidatorScriptNode node, ValidationRule rule)
        {
            ValidatorScript script;
            foreach (ValidatorAttribute attribute in rule.ValidatorAttributes)
            {
                script = attribute.RenderScript();
                if (script != null)
                    node.AddValidator(script);
            }
        }

        /// <summary>
        /// Reflection counterpart of DoPrepareNode for script. A collection's element members are
        /// rendered into parent itself rather than into a separate child node.
        /// </summary>
        private static void DoRenderScript(Type targetType, ValidatorScriptNode parent, Hashtable typesInUse)
        {
            CheckCircularReference(targetType, typesInUse);
            typesInUse.Add(targetType, null);
            try
            {
                DoRenderOneMemberScript(targetType, parent);

                if (targetType.IsArray || typeof(IEnumerable).IsAssignableFrom(targetType))
                {
                    Type itemType = ReflectionUtils.GetArrayElementType(targetType);
                    if (itemType != null)
                        DoRenderScript(itemType, parent, typesInUse);
                    return;
                }

                BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.Instance;

                PropertyInfo[] ps = targetType.GetProperties(bindingFlags);
                foreach (PropertyInfo p in ps)
                    DoRenderMemberScript(p, p.PropertyType, parent, typesInUse);

                FieldInfo[] fs = targetType.GetFields(bindingFlags);
                foreach (FieldInfo f in fs)
                    DoRenderMemberScript(f, f.FieldType, parent, typesInUse);
            }
            finally
            {
                typesInUse.Remove(targetType);
            }
        }

        /// <summary>
        /// Follows the same rule as DoPrepareNodeForMember: only non-primitive members or members
        /// with validators get a node, named by the member name.
        /// </summary>
        private static void DoRenderMemberScript(MemberInfo member, Type memberType, ValidatorScriptNode parent, Hashtable typesInUse)
        {
            if (member.IsDefined(typeof(Ajax.ScriptIgnoreAttribute), true)) return;

            bool isPrimitive = ReflectionUtils.IsPrimitiveType(memberType);

            object[] attributes = member.GetCustomAttributes(typeof(ValidatorAttribute), false);

            ValidatorScriptNode node = null;
            if (!isPrimitive || attributes.Length > 0)
            {
                node = new ValidatorScriptNode(member.Name);
                parent.AddChild(node);
            }

            if (node != null)
            {
                DoRenderOneMemberScript(node, attributes);
                if (!isPrimitive)
                    DoRenderScript(memberType, node, typesInUse);
            }
        }

        private static void DoRenderOneMemberScript(MemberInfo member, ValidatorScriptNode node)
        {
            DoRenderOneMemberScript(node, member.GetCustomAttributes(typeof(ValidatorAttribute), false));
        }

        private static void DoRenderOneMemberScript(ValidatorScriptNode node, object[] attributes)
        {
            ValidatorScript script;
            foreach (ValidatorAttribute attribute in attributes)
            {
                script = attribute.RenderScript();
                if (script != null)
                    node.AddValidator(script);
            }
        }

        #endregion
    }
}
