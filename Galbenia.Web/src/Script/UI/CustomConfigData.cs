/*
 * Record passed to the custom config store provider, naming a setting by kind, profile, user and
 * element id and carrying its JSON content. The constructor seeds all five keys with empty strings
 * so each is present even when never set, and each property reads or writes its own key directly.
 */
namespace Galbenia.Web.Script.UI
{
	using Galbenia.Web.Ajax;

	public class CustomConfigData : HashObject
	{
		private const string Const_ConfigKind = "configKind";
		private const string Const_Profile = "profile";
		private const string Const_UserId = "userId";
		private const string Const_ElementId = "elementId";
		private const string Const_Content = "content";

		public CustomConfigData()
		{
			this.Add(Const_ConfigKind, "");
			this.Add(Const_Profile, "");
			this.Add(Const_UserId, "");
			this.Add(Const_ElementId, "");
			this.Add(Const_Content, "");
		}

		public string ConfigKind
		{
			get
			{
				return this.GetValue<string>(Const_ConfigKind);
			}
			set
			{
				this[Const_ConfigKind] = value;
			}
		}

		public string Profile
		{
			get
			{
				return this.GetValue<string>(Const_Profile);
			}
			set
			{
				this[Const_Profile] = value;
			}
		}

		public string UserId
		{
			get
			{
				return this.GetValue<string>(Const_UserId);
			}
			set
			{
				this[Const_UserId] = value;
			}
		}

		public string ElementId
		{
			get
			{
				return this.GetValue<string>(Const_ElementId);
			}
			set
			{
				this[Const_ElementId] = value;
			}
		}

		public string Content
		{
			get
			{
				return this.GetValue<string>(Const_Content);
			}
			set
			{
				this[Const_Content] = value;
			}
		}
	}
}
