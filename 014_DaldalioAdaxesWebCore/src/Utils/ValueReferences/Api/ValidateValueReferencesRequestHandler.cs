/*
 * Checks the value references in an expression and reports whether all of them are valid, listing
 * the invalid ones otherwise. A null or empty expression counts as valid without being parsed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using MediatR;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Api
{
	/// <summary>
	///   Handles the ValidateValueReferencesRequest.
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<ValidateValueReferenceRequest, ValidateValueReferenceResult>))]
	public class ValidateValueReferencesRequestHandler :
		IRequestHandler<ValidateValueReferenceRequest, ValidateValueReferenceResult>
	{
		/// <inheritdoc/>
		public Task<ValidateValueReferenceResult> Handle(
			ValidateValueReferenceRequest request, CancellationToken cancellationToken)
		{
			if (request == null)
			{
				throw new ArgumentNullException(nameof(request));
			}

			if (string.IsNullOrEmpty(request.Expression))
			{
				// Valid results carry null rather than an empty array for InvalidReferences, so
				// callers must check for null before reading the list.
				return Task.FromResult(new ValidateValueReferenceResult(true, null));
			}

			var expr = new ValueReferenceExpression(request.Expression);
			if (expr.InvalidReferences.Count == 0)
			{
				return Task.FromResult(new ValidateValueReferenceResult(true, null));
			}

			// The invalid references are copied into a new array, so the result does not share the
			// parser's list.
			return Task.FromResult(new ValidateValueReferenceResult(false, expr.InvalidReferences.ToArray()));
		}
	}
}
