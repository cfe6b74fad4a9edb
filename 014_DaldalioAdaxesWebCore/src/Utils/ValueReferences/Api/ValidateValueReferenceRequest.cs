using System;
using MediatR;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Api
{
	/// <summary>
	///   Represents the ValidateValueRefereces request.
	/// </summary>
	public class ValidateValueReferenceRequest : IRequest<ValidateValueReferenceResult>
	{
		private readonly string expression;

		/// <summary>
		///  Initializes the <see cref="ValidateValueReferenceRequest"/> instance.
		/// </summary>
		/// <param name="expression">The expression to validate.</param>
		public ValidateValueReferenceRequest(string expression)
		{
			// Null is rejected here, while an empty expression is allowed and counts as valid.
			if (expression == null)
			{
				throw new ArgumentNullException(nameof(expression));
			}
			this.expression = expression;
		}

		/// <summary>
		///   Gets the expression to validate.
		/// </summary>
		public string Expression
		{
			get
			{
				return this.expression;
			}
		}
	}
}
