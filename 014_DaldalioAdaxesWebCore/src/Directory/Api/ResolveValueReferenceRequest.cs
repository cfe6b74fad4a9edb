/*
 * Resolves a list of value reference templates against one directory object. The request carries
 * the object key, the templates and resolution options; the handler loads the object once through
 * the base class, then resolves each template in order with the injected utilities, choosing the
 * typed or untyped overload per template. The result array holds one entry per template in the
 * same order, or nothing at all if any template fails.
 */
using System;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;
using MediatR;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Globalization;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Resources;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
    public class ResolveValueReferenceRequest: IRequest<object[]>
    {
        private readonly DirectoryObjectKey resolveFor;
        private readonly ValueReferenceTemplate[] templates;
        private readonly ResolveValueReferenceOptions options;

        public ResolveValueReferenceRequest(
            DirectoryObjectKey resolveFor,
            ValueReferenceTemplate[] templates,
            ResolveValueReferenceOptions options
        )
        {
            if (resolveFor == null)
            {
                throw new ArgumentNullException("resolveFor");
            }

            if (templates == null)
            {
                throw new ArgumentNullException("templates");
            }

            this.resolveFor = resolveFor;
            this.templates = templates;
            // Options are not checked and may be null; they are passed unchanged to every Resolve
            // call.
            this.options = options;
        }

        public DirectoryObjectKey ResolveFor { get { return this.resolveFor; } }
        public ValueReferenceTemplate[] Templates { get { return this.templates; } }
        public ResolveValueReferenceOptions Options { get { return this.options; } }
    }

    [ServiceRegistration(typeof(IRequestHandler<ResolveValueReferenceRequest, object[]>))]
    public class ResolveValueReferenceRequestHandler: DirectoryObjectRequestHandlerBase,
        IRequestHandler<ResolveValueReferenceRequest, object[]>
    {
        private readonly IValueReferenceUtils valueReferenceUtils;

        public ResolveValueReferenceRequestHandler(
            IDirectoryObjectRequestHandlerContext context,
            IValueReferenceUtils valueReferenceUtils)
            : base(context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            this.valueReferenceUtils = valueReferenceUtils;
        }

        public async Task<object[]> Handle(ResolveValueReferenceRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            var results = new List<object>(request.Templates.Length);
            // The object is fetched once before the loop and shared by all templates.
            var resolveFor = await base.GetDirectoryObjectAsync(request.ResolveFor);

            for (int i = 0; i < request.Templates.Length; i++)
            {
                var t = request.Templates[i];

                try
                {
                    object res;

                    // A target type of None selects the overload without type conversion; any
                    // other type is passed on. For templates [A with None, B with String], results
                    // are [Resolve(A), Resolve(B as String)].
                    if (t.TargetPropertyType == DirectoryValueType.None)
                    {
                        res = this.valueReferenceUtils.Resolve(t.Value, resolveFor, request.Options);
                    }
                    else
                    {
                        res = this.valueReferenceUtils.Resolve(t.Value, resolveFor, t.TargetPropertyType, request.Options);
                    }

                    results.Add(res);
                }
                catch (Exception ex)
                {
                    // The first failing template aborts the whole request: results gathered so far
                    // are dropped, and the error names the template text and the original message.
                    throw new InvalidRequestException(
                        string.Format(CultureInfo.CurrentCulture, Strings.ErrorResolveValRefsTemlate, t.Value, ex.Message)
                    );
                }
            }

            return results.ToArray();
        }
    }
}
