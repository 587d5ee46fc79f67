using System.Collections.Generic;

namespace Galbenia.Web.ORM.Internal
{
	/// <summary>表示一个字段元数据Collection</summary>
	internal sealed class FieldMetadataCollection : List<FieldMetadata>
	{}
}
