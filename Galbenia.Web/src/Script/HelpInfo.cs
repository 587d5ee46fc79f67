/*
 * Serializable help settings: a URL, a width and height that default to 300 and 200, and a
 * Position. ToObject copies them into a HashObject under the keys helpUrl, width, height and
 * position.
 */
using System;

namespace Galbenia.Web.Script
{
	[Serializable]
	public class HelpInfo
	{
		private string helpUrl;
		private int width = 300;
		private int height = 200;
		private Position position = Position.Default;

		public HelpInfo()
		{
		}

		public HelpInfo(string helpUrl)
		{
			this.helpUrl = helpUrl;
		}

		public IHashObject ToObject()
		{
			// A new object is built on each call, so changing it leaves this instance's fields
			// untouched.
			IHashObject ret = new HashObject();
			ret.Add("helpUrl", helpUrl);
			ret.Add("width", width);
			ret.Add("height", height);
			ret.Add("position", position);
			return ret;
		}

		public string HelpUrl
		{
			get
			{
				return helpUrl;
			}
			set
			{
				helpUrl = value;
			}
		}

		public int Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
			}
		}

		public int Height
		{
			get
			{
				return height;
			}
			set
			{
				height = value;
			}
		}

		public Position Position
		{
			get
			{
				return position;
			}
			set
			{
				position = value;
			}
		}
	}
}
