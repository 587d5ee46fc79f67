

/*
 * Two template tags control rendering: WhileTag renders its body again and again while a boolean
 * expression holds, and SwitchTag evaluates one expression and then renders its body once with
 * fresh match state. Both throw MissingAttributeException at render time when their required
 * expression is unset.
 */
namespace Galbenia.Web.Script.Core
{
    /// <summary>
    /// while循环标记
    /// </summary>
    public class WhileTag : Tag
    {
        private IExpression test;

        /// <summary>
        /// 执行while循环标记
        /// </summary>
        /// <param name="writer">渲染输出</param>
        public override void DoTag(HtmlTextWriter writer)
        {
            if (test != null)
            {
                // A BreakException thrown from any pass ends the whole loop quietly, and output
                // written by earlier passes stays.
                try
                {
                    // The condition is re-evaluated against the current context before every pass,
                    // so the body must change what it reads or the loop never ends.
                    while (test.EvaluateAsBool(context))
                    {
                        InvokeBody(writer);
                    }
                }
                catch (BreakException)
                {
                    // do nothing
                }
            }
            else
            {
                throw new MissingAttributeException("Test");
            }
        }

        /// <summary>
        /// 判断条件
        /// </summary>
        public IExpression Test
        {
            get
            {
                return test;
            }
            set
            {
                test = value;
            }
        }

    }

    /// <summary>
    /// switch标记
    /// </summary>
    public class SwitchTag : Tag
    {
        private IExpression on;
        private object value;

        private bool someCaseMatched;
        private bool fallingThru;
        private bool defaultEncountered;

        /// <summary>
        /// 执行switch标记
        /// </summary>
        /// <param name="writer">渲染输出</param>
        public override void DoTag(HtmlTextWriter writer)
        {
            // The flags are cleared on every execution, even before the On check, so an instance
            // rendered more than once starts each time with no case matched.
            defaultEncountered = false;
            someCaseMatched = false;
            fallingThru = false;
            if (null == on)
                throw new MissingAttributeException("On");

            // On is evaluated exactly once per execution, and its result is kept in Value before
            // the body renders.
            value = on.Evaluate(context);

            InvokeBody(writer);
        }

        internal void CaseMatched()
        {
            someCaseMatched = true;
        }

        /// <summary>
        /// 需要判断的值
        /// </summary>
        public IExpression On
        {
            get
            {
                return on;
            }
            set
            {
                on = value;
            }
        }

        internal object Value { get { return value; } set { this.value = value; } }
        internal bool HasSomeCaseMatched { get { return someCaseMatched; } set { someCaseMatched = value; } }
        internal bool IsFallingThru { get { return fallingThru; } set { fallingThru = value; } }
        internal bool HasDefaultEncountered {
            get { return defaultEncountered; }
            set { defaultEncountered = value; }
        }
    }
}
