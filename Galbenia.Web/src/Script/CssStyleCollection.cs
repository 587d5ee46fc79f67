/*
 * Keeps CSS declarations as name/value pairs and turns them into an inline style string. Typed
 * properties read and write entries under CSS property names, and pixel setters format through
 * CssLength. Left, Top, Width and Height also cache the number in fields, and their getters never
 * reparse the collection. Boolean wrappers add an entry when true and remove it when false. Value
 * joins every entry as name:value; in key order and appends AdditionalValue unchanged.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using Galbenia.Web.Validation;

namespace Galbenia.Web.Script
{
	public sealed class CssStyleCollection : System.Collections.Specialized.NameValueCollection
	{
		/// <summary>
		/// Separates a property name from its value in Value, giving "color:red;".
		/// </summary>
		private const char Delimiter = ':';

		/// <summary>
		/// Numeric copies kept by the coordinate and size setters. Writing the same entry through
		/// the indexer or Remove leaves them unchanged, so their getters can disagree with the
		/// collection.
		/// </summary>
		private int width;
		private int height;
		private int left;
		private int top;
		/// <summary>
		/// Raw text appended after all entries in Value; it is not an entry, so HasProperty and
		/// Remove never see it.
		/// </summary>
		private string additionalValue;

		public CssStyleCollection()
		{
		}

		/// <summary>
		/// Property names used as keys; the literals used elsewhere in the class, such as "display"
		/// and "visibility", match these.
		/// </summary>
		internal static class CssProperties
		{
			public const string Display = "display";
			public const string Visibility = "visibility";
			public const string Left = "left";
			public const string Top = "top";
			public const string Width = "width";
			public const string Height = "height";
			public const string MinWidth = "min-width";
			public const string MinHeight = "min-height";
			public const string Color = "color";
			public const string Border = "border";
			public const string BorderLeft = "border-left";
			public const string BorderRight = "border-right";
			public const string Background = "background";
			public const string BackgroundColor = "background-color";
			public const string BackgroundImage = "background-image";
			public const string FontSize = "font-size";
			public const string LineHeight = "line-height";
			public const string FontWeight = "font-weight";
			public const string TextDecoration = "text-decoration";
			public const string Float = "float";
			public const string Position = "position";
			public const string Margin = "margin";
			public const string MarginLeft = "margin-left";
			public const string MarginRight = "margin-right";
			public const string Overflow = "overflow";
			public const string TextAlign = "text-align";
			public const string BorderCollapse = "border-collapse";
			public const string Padding = "padding";
			public const string PaddingLeft = "padding-left";
			public const string PaddingRight = "padding-right";
			public const string Cursor = "cursor";
			public const string WhiteSpace = "white-space";
		}

		private static class CssConsts
		{
			public const string Bold = "bold";
			public const string Underline = "underline";
		}

		private static class CssDisplay
		{
			public const string None = "none";
			public const string Block = "block";
			public const string Inline = "inline";
		}

		private static class CssFloat
		{
			public const string Left = "left";
			public const string Right = "right";
		}

		internal static class CssBorderCollapse
		{
			public const string Collapse = "collapse";
		}

		/// <summary>
		/// A property set to an empty string counts as absent, the same as a missing key.
		/// </summary>
		public bool HasProperty(string name)
		{
			return !String.IsNullOrEmpty(this[name]);
		}

		#region Display

		public string Display
		{
			get { return this["display"]; }
			set { this["display"] = value; }
		}

		public bool Visible
		{
			// Only an exact "none" hides, so a missing display entry reads as visible.
			get { return !CssDisplay.None.Equals(this.Display); }
			set
			{
				if (value)
				{
					// Making visible removes the entry instead of writing block or inline, so the
					// element falls back to its stylesheet or default display.
					this.Remove("display");
				}
				else
				{
					Display = CssDisplay.None;
				}
			}
		}

		public bool Hidden
		{
			// Only the value "hidden" counts; setting false removes visibility rather than writing
			// visible.
			get { return ("hidden").Equals(this["visibility"]); }
			set
			{
				if (value)
				{
					this["visibility"] = "hidden";
				}
					//默认 visible
				else
				{
					this.Remove("visibility");
				}
			}
		}

		#endregion

		#region Get Set

		/// <summary>
		/// Parses the stored text back into a number through CssLength, so FontSize and the padding
		/// pixel getters follow the collection directly, unlike Left, Top, Width and Height.
		/// </summary>
		private int GetLength(string name)
		{
			return CssLength.Parse(this[name]);
		}

		private void SetLength(string name, int value)
		{
			// Always writes with the pixel unit, replacing any earlier value and unit for that
			// property.
			this[name] = CssLength.ToString(value, CssLengthUnit.Pixel);
		}

		#endregion

		#region Coordinate

		public int Left
		{
			// Returns the cached field, not the stored entry; it is 0 until this setter has run.
			get { return left; }
			set
			{
				SetLength(CssProperties.Left, value);
				left = value;
			}
		}

		public int Top
		{
			get { return top; }
			set
			{
				SetLength(CssProperties.Top, value);
				top = value;
			}
		}

		#endregion

		#region Width & Height

		public int Width
		{
			get { return width; }
			set
			{
				SetLength(CssProperties.Width, value);
				width = value;
			}
		}

		public string WidthWithUnit
		{
			get { return this[CssProperties.Width]; }
			// Normalize returns the stored text and also writes the parsed number into the width
			// field through out, keeping Width in step with the entry.
			set { this[CssProperties.Width] = CssLength.Normalize(value, out width); }
		}

		public int Height
		{
			get { return height; }
			set
			{
				SetLength(CssProperties.Height, value);
				height = value;
			}
		}

		public string HeightWithUnit
		{
			get { return this[CssProperties.Height]; }
			set { this[CssProperties.Height] = CssLength.Normalize(value, out height); }
		}

		// for IE hack
		public string MinWidthWithUnit
		{
			get { return this[CssProperties.MinWidth]; }
			set
			{
				// The parsed min-width number goes into the width field. After this setter, Width
				// reports the min-width number while the width entry reads auto.
				this[CssProperties.MinWidth] = CssLength.Normalize(value, out width);

				//	There's a bug in IE7 that width:300px gets overridden by a
				//	min-width:300px in the same class (there doesn't seem to be the opposite
				//	problem). This is the hack to set width to auto in this case so that
				//	min-width fits best.
				this[CssProperties.Width] = "auto";
			}
		}

		public string MinHeightWithUnit
		{
			get { return this[CssProperties.MinHeight]; }
			set
			{
				// As with min-width, the height field takes the min-height number while the height
				// entry becomes auto.
				this[CssProperties.MinHeight] = CssLength.Normalize(value, out height);

				//	There's a bug in IE7 that height:300px gets overridden by a
				//	min-height:300px in the same class (there doesn't seem to be the opposite
				//	problem). This is the hack to set height to auto in this case so that
				//	min-height fits best.
				this[CssProperties.Height] = "auto";
			}
		}

		#endregion

		#region Styles

		//===Foreground

		public string Color
		{
			get { return this[CssProperties.Color]; }
			set { this[CssProperties.Color] = value; }
		}

		public int FontSize
		{
			get { return GetLength(CssProperties.FontSize); }
			set
			{
				SetLength(CssProperties.FontSize, value);

				//	在使用行内样式(exp:layout.css)时，因为style元素的属性优先级高于class，所以为了避免
				//	客户端元素默认样式的影响 --> 设置LineHeight为Font的1.2倍
				if (!HasProperty(CssProperties.LineHeight))
				{
					LineHeight = "1.2";
				}
			}
		}

		public string LineHeight
		{
			get { return this[CssProperties.LineHeight]; }
			set { this[CssProperties.LineHeight] = value; }
		}

		public string FontWeight
		{
			get { return this[CssProperties.FontWeight]; }
			set { this[CssProperties.FontWeight] = value; }
		}

		public bool BoldFont
		{
			// Only the exact text bold counts; a weight such as 700 reads as false.
			get { return CssConsts.Bold.Equals(this.FontWeight); }
			set
			{
				if (value)
				{
					this.FontWeight = CssConsts.Bold;
				}
				else
				{
					this.Remove(CssProperties.FontWeight);
				}
			}
		}

		public string TextDecoration
		{
			get { return this[CssProperties.TextDecoration]; }
			set { this[CssProperties.TextDecoration] = value; }
		}

		public bool UnderlineFont
		{
			// Exact match again: a decoration list such as "underline overline" reads as false.
			get { return CssConsts.Underline.Equals(TextDecoration); }
			set
			{
				if (value)
				{
					TextDecoration = CssConsts.Underline;
				}
				else
				{
					this.Remove(CssProperties.TextDecoration);
				}
			}
		}

		//===Border

		public string Border
		{
			get { return this[CssProperties.Border]; }
			set { this[CssProperties.Border] = value; }
		}

		public string BorderLeft
		{
			get { return this[CssProperties.BorderLeft]; }
			set { this[CssProperties.BorderLeft] = value; }
		}

		public string BorderRight
		{
			get { return this[CssProperties.BorderRight]; }
			set { this[CssProperties.BorderRight] = value; }
		}

		//===Padding

		public string Padding
		{
			get { return this[CssProperties.Padding]; }
			set { this[CssProperties.Padding] = value; }
		}

		public string PaddingLeft
		{
			get { return this[CssProperties.PaddingLeft]; }
			set { this[CssProperties.PaddingLeft] = value; }
		}

		public int PaddingLeftPixel
		{
			get { return GetLength(CssProperties.PaddingLeft); }
			set { SetLength(CssProperties.PaddingLeft, value); }
		}

		public string PaddingRight
		{
			get { return this[CssProperties.PaddingRight]; }
			set { this[CssProperties.PaddingRight] = value; }
		}

		public int PaddingRightPixel
		{
			get { return GetLength(CssProperties.PaddingRight); }
			set { SetLength(CssProperties.PaddingRight, value); }
		}

		//===Background

		public string Background
		{
			get { return this[CssProperties.Background]; }
			set { this[CssProperties.Background] = value; }
		}

		public string BackgroundColor
		{
			get { return this[CssProperties.BackgroundColor]; }
			set { this[CssProperties.BackgroundColor] = value; }
		}

		public string BackgroundImage
		{
			get { return this[CssProperties.BackgroundImage]; }
			set { this[CssProperties.BackgroundImage] = value; }
		}

		public string BackgroundImageUrl
		{
			get { return this.BackgroundImage; }
			// Wraps the value in url('...'), so the getter returns the wrapped form: setting a.png
			// reads back as url('a.png').
			set { this.BackgroundImage = "url('" + value + "')"; }
		}

		//===Float

		public FloatPosition Float
		{
			get
			{
				// Any stored value other than left or right, including a missing entry, maps to
				// None.
				switch (this[CssProperties.Float])
				{
					case CssFloat.Left:
						return FloatPosition.Left;
					case CssFloat.Right:
						return FloatPosition.Right;
					default:
						return FloatPosition.None;
				}
			}
			set
			{
				switch (value)
				{
					case FloatPosition.Left:
						this[CssProperties.Float] = CssFloat.Left;
						break;
					case FloatPosition.Right:
						this[CssProperties.Float] = CssFloat.Right;
						break;
					default:
						// None, and any enum value not listed, removes float instead of writing a
						// value.
						this.Remove(CssProperties.Float);
						break;
				}
			}
		}

		//===Position

		public string Position
		{
			get { return this[CssProperties.Position]; }
			set { this[CssProperties.Position] = value; }
		}

		//===Margin

		public string Margin
		{
			get { return this[CssProperties.Margin]; }
			set { this[CssProperties.Margin] = value; }
		}

		public string MarginLeft
		{
			get { return this[CssProperties.MarginLeft]; }
			set { this[CssProperties.MarginLeft] = value; }
		}

		public string MarginRight
		{
			get { return this[CssProperties.MarginRight]; }
			set { this[CssProperties.MarginRight] = value; }
		}

		//===Overflow

		public string Overflow
		{
			get { return this[CssProperties.Overflow]; }
			set { this[CssProperties.Overflow] = value; }
		}

		//===Others

		public string BorderCollapse
		{
			get { return this[CssProperties.BorderCollapse]; }
			set { this[CssProperties.BorderCollapse] = value; }
		}

		public HAlign TextAlign
		{
			// Anything other than center or right, including a missing entry, left or justify,
			// reads back as Left.
			get { return StringToHAlign((base[CssProperties.TextAlign])); }
			set { this[CssProperties.TextAlign] = HtmlTextWriter.HAlignToString(value, false); }
		}

		private static HAlign StringToHAlign(string str)
		{
			switch (str)
			{
				case "center":
					return HAlign.Center;
				case "right":
					return HAlign.Right;
				default:
					return HAlign.Left;
			}
		}


		public string Cursor
		{
			get { return this[CssProperties.Cursor]; }
			set { this[CssProperties.Cursor] = value; }
		}

		public string AdditionalValue
		{
			get { return this.additionalValue; }
			set { this.additionalValue = value; }
		}

		#endregion

		#region Internal

		internal bool WordWrap
		{
			// A missing white-space entry reads as true, since only nowrap disables wrapping.
			get { return this[CssProperties.WhiteSpace] != "nowrap"; }
			set { this[CssProperties.WhiteSpace] = value ? "normal" : "nowrap"; }
		}

		#endregion

		public string Value
		{
			get
			{
				StringBuilder buffer = new StringBuilder();
				String value;
				// Keys come out in the order they were first added, and setting an existing key
				// replaces its value without moving it. For display none then color red, with
				// AdditionalValue null, the result is display:none;color:red;.
				foreach (string key in this)
				{
					value = this[key];
					buffer.Append(key).Append(CssStyleCollection.Delimiter).Append(value).Append(";");
				}
				buffer.Append(additionalValue);
				return buffer.ToString();
			}
		}
	}
}
