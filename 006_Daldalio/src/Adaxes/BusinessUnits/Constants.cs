namespace Daldalio.Adaxes.BusinessUnits
{
	/// <summary>
	/// Constants of the business units' XML-serialized data.
	/// </summary>
	internal static class Constants
	{
		/// <summary>
		/// XML namespace of the serialized membership rules; AdmBusinessUnitHelper reads the
		/// same URI literally.
		/// </summary>
		public const string AdaxesPersistenceNamespace = "http://daldalio.com/adaxes";
	}
}
