/*
 * Holds scripts that run in sequence. Compiling with exactly one child returns that child's
 * compiled script in place of the block. Otherwise each child is replaced by its compiled form and
 * the block itself is returned, even when empty.
 */
using System.Collections.Generic;

namespace Galbenia.Web.Script.Internal
{
	internal class ScriptBlock : IScript
	{

		private List<IScript> list = new List<IScript>();

		public ScriptBlock()
		{
		}

		public override string ToString()
		{
			return base.ToString() + "[scripts=" + list + "]";
		}
		public void AddScript(IScript script)
		{
			this.list.Add(script);
		}

		public IScript Compile()
		{
			int size = this.list.Count;
			switch (size)
			{
				case 1:
					IScript script = (IScript)this.list[0];
					return script.Compile();
				default:
					for (int i = 0; i < size; i++)
					{
						IScript script2 = (IScript)this.list[i];
						this.list[i] = script2.Compile();
					}
					return this;
			}
		}

		public void Run(ScriptContext context, HtmlTextWriter writer)
		{
			foreach(IScript script in list)
			{
				script.Run(context, writer);
			}
		}


	}
}
