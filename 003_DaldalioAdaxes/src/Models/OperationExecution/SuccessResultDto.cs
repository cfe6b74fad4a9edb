namespace Daldalio.Adaxes.Models.OperationExecution
{
	/// <summary>
	/// The result of an operation that succeeded.
	/// </summary>
	public class SuccessResultDto
	{
		/// <summary>
		/// Gets or sets a value indicating whether the operation changed nothing.
		/// </summary>
		public bool NoChanges { get; set; }

		/// <summary>
		/// Gets or sets the DN of the object after the operation.
		/// </summary>
		public string ActualObjectDN { get; set; }
	}
}
