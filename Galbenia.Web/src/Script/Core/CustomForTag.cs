/*
 * Loop tags for the script template engine. The abstract base holds the loop attributes;
 * ForEachTag walks an enumerable expression and ForTag counts through a numeric range. Both write
 * loop values into the tag context under the names in Var and IndexVar and run the body once per
 * pass. Both stop without error when the body throws BreakException.
 */
using System;
using System.Collections;

namespace Galbenia.Web.Script.Core
{
	/// <summary>
	/// CustomForTag 的摘要说明
	/// </summary>
	public abstract class CustomForTag : Tag
	{
		protected String var;

		public String Var {
			get { return var; }
			set { var = value; }
		}

		protected String indexVar;

		public String IndexVar {
			get { return indexVar; }
			set { indexVar = value; }
		}

		protected Int32 begin;

		public int Begin {
			get { return begin; }
			set { begin = value; }
		}

		/// <summary>
		/// End defaults to Int32.MaxValue and Begin to 0. ForTag treats this pair as both
		/// attributes missing.
		/// </summary>
		protected Int32 end = Int32.MaxValue;

		public int End {
			get { return end; }
			set { end = value; }
		}

		protected Int32 step = 1;

		public int Step {
			get { return step; }
			set { step = value; }
		}
	}

	public class ForEachTag : CustomForTag
	{
		private IExpression items = null;

		public IExpression Items {
			get { return items; }
			set { items = value; }
		}

		public override void DoTag(HtmlTextWriter writer)
		{
			if(items == null)
			{
				throw new MissingAttributeException("Items");
			}

			try
			{
				IEnumerator enumerator = items.EvaluateAsEnumerator(context);

				int index = 0;

				// Skips the first Begin elements. index counts every element consumed, so it is
				// the source position of the current element.
				while(index < begin && enumerator.MoveNext())
				{
					index ++;
				}

				while(enumerator.MoveNext() && index <= end)
				{
					Object obj = enumerator.Current;
					if(var != null)
					{
						context[var] = obj;
					}
					if(indexVar != null)
					{
						context[indexVar] = index;
					}

					Boolean isEnd = false;

					index ++;
					// Consumes Step-1 further elements before running the body. Example with Begin
					// 1 and Step 2 over a,b,c,d,e: a is skipped, the body runs for b at index 1
					// and d at index 3, and the loop ends after e is skipped.
					for(Int32 i = 1; i < step && !isEnd;i ++, index ++)
					{
						if (!enumerator.MoveNext())
						{
							isEnd = true;
						}
					}
				
					InvokeBody(writer);
				}
			}
			catch(BreakException)
			{

			}
		}
	}

	public class ForTag : CustomForTag
	{
		public override void DoTag(HtmlTextWriter writer)
		{
			if (begin == 0 && end == Int32.MaxValue)
			{
				throw new MissingAttributeException("Begin、End");
			}

			try
			{
				String varName = var;
				// With no Var, the counter is written under IndexVar. With neither name, the body
				// still runs but no value is set.
				if(varName == null)
				{
					varName = indexVar;
				} 
				// Both bounds are inclusive, so Begin 1, End 5 and Step 2 run with 1, 3 and 5.
				for (Int32 i = begin; i <= end;i += step)
				{
					if(varName != null)
					{
						context[varName] = i;
					}

					InvokeBody(writer);
				}
			}
			catch(BreakException)
			{

			}
		}
	}
}
