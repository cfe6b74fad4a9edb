namespace Daldalio.Adaxes.Directory.Schema
{
	/// <summary>
	/// A schema item that lists required and optional attributes (an object class or a content
	/// rule).
	/// </summary>
	public interface IAttributeContainer
	{
		bool IsInAttributes(string attributeName, AttributeRelationTypes relations = AttributeRelationTypes.All, string forestName = null);
	}
}
