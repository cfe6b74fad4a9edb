namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Api
{
	/// <summary>
	///   Represents the result of validating a value reference.
	/// </summary>
	public class ValidateValueReferenceResult
	{
		private readonly bool isValid;
		private readonly string[] invalidReferences;

		/// <summary>
		///  Initializes the <see cref="ValidateValueReferenceResult"/> instance.
		/// </summary>
		/// <param name="isValid">True if valid, false otherwise.</param>
		/// <param name="invalidReferences">The invalid references.</param>
		public ValidateValueReferenceResult(bool isValid, string[] invalidReferences)
		{
			// InvalidReferences is null whenever the result is valid, as the validation handler
			// sets it.
			this.isValid = isValid;
			this.invalidReferences = invalidReferences;
		}

		/// <summary>
		///   Gets a value indicating whether this instance is valid.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return this.isValid;
			}
		}

		/// <summary>
		///   Gets the invalid references.
		/// </summary>
		public string[] InvalidReferences
		{
			get
			{
				return this.invalidReferences;
			}
		}
	}
}
