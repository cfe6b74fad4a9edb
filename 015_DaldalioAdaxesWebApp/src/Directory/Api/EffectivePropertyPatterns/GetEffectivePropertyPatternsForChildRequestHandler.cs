/*
 * Answers a MediatR request for the effective property patterns of a child of a given type under a
 * directory object, as a dictionary with string keys. The request's object and child type go to
 * the shared base class, which builds an unbound child from them. That child then goes to the
 * base's pattern lookup with the unbound flag set.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;

namespace Daldalio.Adaxes.Web.App.Directory.Api.EffectivePropertyPatterns
{
	/// <summary>
	///     Handler for the <see cref="GetEffectivePropertyPatternsForChildRequest" /> request.
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<GetEffectivePropertyPatternsForChildRequest, IDictionary<string, EffectivePropertyPatternItemDto>>))]
	public class GetEffectivePropertyPatternsForChildRequestHandler : GetEffectivePropertyPatternsRequestHandlerBase,
		IRequestHandler<GetEffectivePropertyPatternsForChildRequest, IDictionary<string, EffectivePropertyPatternItemDto>>
	{
		/// <summary>
		///     Constructor.
		/// </summary>
		public GetEffectivePropertyPatternsForChildRequestHandler(
			IDirectoryObjectRequestHandlerContext context, IEffectivePropertyPatternProvider propertyPatternProvider,
			IPropertyValueWithValueReferencesFactory propertyValueWithValueReferencesFactory)
			: base(context, propertyPatternProvider, propertyValueWithValueReferencesFactory)
		{
		}

		/// <summary>
		///     Handles the <see cref="GetEffectivePropertyPatternsForChildRequest" /> request.
		/// </summary>
		public async Task<IDictionary<string, EffectivePropertyPatternItemDto>> Handle(
			GetEffectivePropertyPatternsForChildRequest request,
			CancellationToken cancellationToken)
		{
			// The method is async, so this exception faults the returned task rather than escaping
			// the call directly.
			if(request == null)
			{
				throw new ArgumentNullException(nameof(request));
			}

			var directoryObject = await TryToCreateUnboundChild(request.DirectoryObject, request.ChildObjectType);

			// True is passed here without checking what came back, unlike the plain handler, which
			// sets this flag only when an unbound child was made.
			return await GetEffectivePropertyPatternItems(directoryObject, true);
		}
	}
}
