/*
 * Checks a value reference expression without resolving it. The request insists on a non-null
 * expression; the handler parses it with ValueReferenceExpression and reports it valid when no
 * invalid references are found, otherwise returning those references. All work is synchronous and
 * wrapped in a completed task.
 */
using MediatR;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
    public class ValidateValueReferenceRequest: IRequest<ValidateValueReferenceResult>
    {
        private readonly string expression;

        public ValidateValueReferenceRequest(string expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException(nameof(expression));
            }
            this.expression = expression;
        }

        public string Expression { get { return this.expression; } }
    }

    [ServiceRegistration(typeof(IRequestHandler<ValidateValueReferenceRequest, ValidateValueReferenceResult>))]
    public class ValidateValueReferenceRequestHandler: IRequestHandler<ValidateValueReferenceRequest, ValidateValueReferenceResult>
    {
        public Task<ValidateValueReferenceResult> Handle(ValidateValueReferenceRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // Since the constructor rejects null, this catches the empty string, which counts as
            // valid without parsing.
            if (string.IsNullOrEmpty(request.Expression))
            {
                return Task.FromResult(new ValidateValueReferenceResult(true, null));
            }

            var ve = new ValueReferenceExpression(request.Expression);

            if (ve.InvalidReferences.Count == 0)
            {
                return Task.FromResult(new ValidateValueReferenceResult(true, null));
            }

            // Only the invalid case gets an array; both valid paths report null rather than an
            // empty array.
            return Task.FromResult(new ValidateValueReferenceResult(false, ve.InvalidReferences.ToArray()));
        }
    }
}
