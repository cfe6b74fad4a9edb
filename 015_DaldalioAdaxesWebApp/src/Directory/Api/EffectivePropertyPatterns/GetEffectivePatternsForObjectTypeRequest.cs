using System.Collections.Generic;
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;

using MediatR;

using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Common.Directory.Api;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;

namespace Daldalio.Adaxes.Web.App.Directory.Api.EffectivePropertyPatterns
{
    /// <summary>
    /// A request which is used to get effective property patterns for a specific object type
    /// </summary>
    public class GetEffectivePropertyPatternsForObjectTypeRequest : DirectoryObjectRequestBase, IRequest<IDictionary<string, EffectivePropertyPatternItemDto>>
    {
        /// <summary>
        /// Not validated in the constructor or the setter, so null can reach the handler unless
        /// model validation runs on [Required].
        /// </summary>
        private string objectType;

        /// <summary>
        /// Creates an instance of <see cref="GetEffectivePropertyPatternsForObjectTypeRequest"/>
        /// </summary>
        /// <param name="directoryObject">Container directory object</param>
        /// <param name="objectType">Property pattern object type</param>
        public GetEffectivePropertyPatternsForObjectTypeRequest(DirectoryObjectKey directoryObject, string objectType)
            : base(directoryObject)
        {
            // Stored without a null check; see ObjectType.
            this.objectType = objectType;
        }

        /// <summary>
        /// Gets or sets the property pattern object type
        /// </summary>
        [Required]
        public string ObjectType
        {
            get { return objectType; }
            set { objectType = value; }
        }
    }

    /// <summary>
    /// A Request handler for request <see cref="GetEffectivePropertyPatternsForObjectTypeRequest"/>
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<GetEffectivePropertyPatternsForObjectTypeRequest, IDictionary<string, EffectivePropertyPatternItemDto>>))]
    public class GetEffectivePropertyPatternsForObjectTypeRequestHandler : GetEffectivePropertyPatternsRequestHandlerBase,
        IRequestHandler<GetEffectivePropertyPatternsForObjectTypeRequest, IDictionary<string, EffectivePropertyPatternItemDto>>
    {
        /// <summary>
        /// Creates an instance of <see cref="GetEffectivePropertyPatternsForObjectTypeRequestHandler"/>
        /// </summary>
        /// <param name="context">Request context</param>
        /// <param name="propertyPatternProvider">Provider of effective property patterns</param>
        /// <param name="propertyValueWithValueReferencesFactory">Factory for obtaining facades of properties with support of value references</param>
        /// <param name="binaryViewValueConverter">Converter for obtaining stream-ready views of binary values</param>
        /// <exception cref="ArgumentNullException"><paramref name="context"/> is null</exception>
        /// <exception cref="ArgumentNullException"><paramref name="propertyPatternProvider"/> is null</exception>
        /// <exception cref="ArgumentNullException"><paramref name="propertyValueWithValueReferencesFactory"/> is null</exception>
        /// <exception cref="ArgumentNullException"><paramref name="binaryViewValueConverter"/> is null</exception>
        public GetEffectivePropertyPatternsForObjectTypeRequestHandler(IDirectoryObjectRequestHandlerContext context, IEffectivePropertyPatternProvider propertyPatternProvider,
            IPropertyValueWithValueReferencesFactory propertyValueWithValueReferencesFactory, IBinaryPropertyViewValueConverter binaryViewValueConverter)
            : base(context, propertyPatternProvider, propertyValueWithValueReferencesFactory, binaryViewValueConverter)
        {
        }

        /// <summary>
        /// Handles the given request of type GetEffectivePropertyPatternsForObjectTypeRequest
        /// </summary>
        /// <param name="request">Request of type GetEffectivePropertyPatternsForObjectTypeRequest</param>
        /// <param name="cancellationToken">Task cancellation token</param>
        public async Task<IDictionary<string, EffectivePropertyPatternItemDto>> Handle(GetEffectivePropertyPatternsForObjectTypeRequest request, CancellationToken cancellationToken)
        {
            // Because Handle is async, this exception surfaces through the returned task rather
            // than being thrown at the call.
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            // The object type is used under request.DirectoryObject as the container. The
            // cancellation token is forwarded to neither await.
            IDirectoryObject unboundObj = await TryToCreateUnboundChild(request.DirectoryObject, request.ObjectType);

            return await GetEffectivePropertyPatternItems(unboundObj, true);
        }
    }
}
