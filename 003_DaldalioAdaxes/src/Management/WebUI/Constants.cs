namespace Daldalio.Adaxes.Management.WebUI
{
	/// <summary>
	/// Constants shared by the XML-serialized Web interface settings classes.
	/// </summary>
	public static class Constants
	{
		/// <summary>
		/// XML namespace of the serialized settings elements; the settings classes that do not use
		/// this constant write the same URI literally.
		/// </summary>
		public const string NamespaceUri = "http://daldalio.com/adaxes";
	}
}
