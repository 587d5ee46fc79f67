/*
 * Builds the client-side validator setup script. ValidatorScript renders one constructor call for
 * a script validator type with its serialized properties. ValidatorScriptNode groups such calls
 * under a tag and nests child nodes, rendering the whole tree as an object literal. All nodes in a
 * tree share one root, and adding any validator marks that root as having validation.
 */
using System.Collections.Generic;
using System.Text;
using Galbenia.Web.Ajax;

namespace Galbenia.Web.Validation
{
    internal sealed class ValidatorScript
    {
        private string scriptType;
        private Dictionary<string, object> properties;

        public ValidatorScript(string scriptType, Dictionary<string, object> properties)
        {
            this.scriptType = scriptType;
            this.properties = properties;
        }

        /// <summary>
        /// 输出创建验证器的脚本。
        /// </summary>
        /// <param name="script">脚本缓冲区。</param>
        /// <param name="serializer">序列化器。</param>
        public void Render(StringBuilder script, JavaScriptSerializer serializer)
        {
            // The type name is appended as a bare script expression, not as a quoted string. The
            // call renders as $createValidator(type, serialized properties), or as
            // $createValidator(type) when the dictionary is empty.
            script.Append("$createValidator(").Append(scriptType);
            if (properties.Count > 0)
            {
                script.Append(", ");
                serializer.Serialize(properties, script);
            }
            script.Append(")");
        }
    }

    internal sealed class ValidatorScriptNode
    {
        private string tag;
        private ValidatorScriptNode root;
        /// <summary>
        /// Only meaningful on the root node, which AddValidator sets on behalf of the whole tree.
        /// </summary>
        private bool hasValidation;
        private List<ValidatorScript> validators = new List<ValidatorScript>();
        private List<ValidatorScriptNode> childNodes = new List<ValidatorScriptNode>();

        public ValidatorScriptNode(string tag)
        {
            this.tag = tag;
        }

        internal ValidatorScriptNode Root
        {
            set
            {
                root = value;
            }
        }

        /// <summary>
        /// 获得是否包含验证器。
        /// </summary>
        public bool HasValidation
        {
            get
            {
                return hasValidation;
            }
        }

        public string Tag
        {
            get
            {
                return tag;
            }
        }

        /// <summary>
        /// 添加验证器脚本。
        /// </summary>
        /// <param name="validator">验证器脚本。</param>
        public void AddValidator(ValidatorScript validator)
        {
            // Requires root to be set, through the Root setter or by AddChild, before the first
            // call. The flag is set on the root, not on this node.
            validators.Add(validator);
            if (!root.hasValidation)
            {
                root.hasValidation = true;
            }
        }

        /// <summary>
        /// 添加子节点。
        /// </summary>
        /// <param name="node">子节点。</param>
        public void AddChild(ValidatorScriptNode node)
        {
            childNodes.Add(node);
            // The child takes this node's root at the moment it is attached, so a parent must have
            // its root before children are added. Nodes attached to the child earlier keep
            // whatever root they had.
            node.root = root;
        }

        /// <summary>
        /// 输出节点及其子节点的验证脚本。
        /// </summary>
        /// <param name="script">脚本缓冲区。</param>
        /// <param name="serializer">序列化器。</param>
        public void Render(StringBuilder script, JavaScriptSerializer serializer)
        {
            // Output shape is {"tag": [call,call], childNodes: [{...}]}, with the childNodes part
            // left out when there are no children. For example, tag "Name" with one validator and
            // no children gives {"Name": [$createValidator(...)]}.
            script.Append("{\"").Append(Tag).Append("\": [");
            bool first = true;
            foreach (ValidatorScript validator in validators)
            {
                if (!first)
                {
                    script.Append(',');
                }
                else
                {
                    first = false;
                }
                validator.Render(script, serializer);
            }
            script.Append("]");
            if (childNodes.Count > 0)
            {
                script.Append(", childNodes: [");
                first = true;
                foreach (ValidatorScriptNode node in childNodes)
                {
                    if (!first)
                    {
                        script.Append(',');
                    }
                    else
                    {
                        first = false;
                    }
                    node.Render(script, serializer);
                }
                script.Append("]");
            }
            script.Append("}");
        }
    }
}
