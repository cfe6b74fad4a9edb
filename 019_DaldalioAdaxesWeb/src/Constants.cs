namespace Daldalio.Adaxes.Web
{
	/// <summary>
	/// Justification texts of the code analysis suppressions.
	/// </summary>
	internal static class Constants
	{
		/// <summary>
		/// Arguments that can't be null here, so no null check is made.
		/// </summary>
		public const string NullablesGone = "Arguments are never null here.";

		/// <summary>
		/// Configuration classes that XML serialization couples to many others.
		/// </summary>
		public const string XmlClassCoupling = "Coupling comes from the XML configuration classes.";
	}
}
