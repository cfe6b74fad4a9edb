namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	public static class NamesFormatHelper
	{
		/// <summary>
		/// Converts attribute name.
		/// </summary>
		/// <param name="sourceAttributeName"> The source attribute name. </param>
		/// <returns> The formatted name. </returns>
		public static string NormalizeAttributeName(string sourceAttributeName)
		{
			return sourceAttributeName;
		}

		/// <summary>
		/// Returns the input unchanged, including null.
		/// </summary>
		public static string NormalizeObjectTypeName(string sourceObjectTypeName)
		{
			return sourceObjectTypeName;
		}
	}
}
