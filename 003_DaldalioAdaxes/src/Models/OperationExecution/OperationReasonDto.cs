namespace Daldalio.Adaxes.Models.OperationExecution
{
	/// <summary>
	/// The reason given for an operation: its value and the label it was chosen by.
	/// </summary>
	public class OperationReasonDto
	{
		/// <summary>
		/// Gets or sets the reason text.
		/// </summary>
		public string Value { get; set; }

		/// <summary>
		/// Gets or sets the label of the predefined reason, if one was chosen.
		/// </summary>
		public string Label { get; set; }
	}
}
