namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// A property editor configured for one named property that can be marked as required.
	/// </summary>
	public interface ISmartPropertyEditor : IPropertyEditor
	{
		string PropertyName { get; }

		bool Required { get; set; }
	}
}
