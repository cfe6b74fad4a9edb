namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	/// <summary>
	/// Categories and check ids of the code analysis messages that are suppressed.
	/// </summary>
	internal static class SuppressMessageStrings
	{
		public static class Category
		{
			public const string MSDesign = "Microsoft.Design";
		}

		public static class CheckId
		{
			public const string CA1062 = "CA1062:ValidateArgumentsOfPublicMethods";
		}
	}
}
