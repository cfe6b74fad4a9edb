/*
 * Supplies the fixed justification sentences that code analysis suppressions cite, one constant
 * per reason a suppressed message does not apply; the texts are constant and not localized.
 */
namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	/// <summary>
	/// Justifications given where a code analysis message is suppressed.
	/// </summary>
	internal static class Justifications
	{
		public const string ArgumentChecksInGetAndSetCauseExceptions =
			"The property checks its argument, and the exception it raises is the one callers expect.";

		public const string SerializationActionValidatesAllIncomingParameters =
			"The parameters come from a deserialized action, which validates them all.";

		public const string LiteralInASeparateLine =
			"The literal is markup of the display data, not text to spell-check.";
	}
}
