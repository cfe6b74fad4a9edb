/*
 * Answers a MediatR request for the effective property patterns of a directory object. It first
 * asks the shared base class for an unbound child of the request's object. If that returns null,
 * it loads the object itself through the base and clears the unbound flag. Either object then goes
 * to the same base lookup, and the flag tells the lookup which kind it got.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;

namespace Daldalio.Adaxes.Web.App.Directory.Api.EffectivePropertyPatterns
{
	/// <summary>
	///     Handler for the <see cref="GetEffectivePropertyPatternsRequest" /> request.
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<GetEffectivePropertyPatternsRequest, IDictionary<string, EffectivePropertyPatternItemDto>>))]
	public class GetEffectivePropertyPatternsRequestHandler : GetEffectivePropertyPatternsRequestHandlerBase,
		IRequestHandler<GetEffectivePropertyPatternsRequest, IDictionary<string, EffectivePropertyPatternItemDto>>
	{
		/// <summary>
		///     Constructor.
		/// </summary>
		public GetEffectivePropertyPatternsRequestHandler(IDirectoryObjectRequestHandlerContext context,
			IEffectivePropertyPatternProvider propertyPatternProvider,
			IPropertyValueWithValueReferencesFactory propertyValueWithValueReferencesFactory)
			: base(context, propertyPatternProvider, propertyValueWithValueReferencesFactory)
		{
		}

		/// <summary>
		///     Handles the <see cref="GetEffectivePropertyPatternsRequest" /> request.
		/// </summary>
		public async Task<IDictionary<string, EffectivePropertyPatternItemDto>> Handle(
			GetEffectivePropertyPatternsRequest request,
			CancellationToken cancellationToken)
		{
			// The method is async, so this exception faults the returned task rather than escaping
			// the call directly.
			if(request == null)
			{
				throw new ArgumentNullException(nameof(request));
			}

			// No child type is passed here, unlike the child handler; a null result sends control
			// to the fallback below.
			var directoryObject = await TryToCreateUnboundChild(request.DirectoryObject);

			// Starts true and is cleared only on the fallback path, so it always matches where
			// directoryObject came from.
			var isUnboundChild = true;

			if(directoryObject == null)
			{
				// Fallback: look up the directory object the request names.
				directoryObject = await GetDirectoryObjectAsync(request.DirectoryObject);
				isUnboundChild = false;
			}

			// The flag tells the base lookup whether it got a newly built unbound child (true) or
			// the loaded object (false).
			return await GetEffectivePropertyPatternItems(directoryObject, isUnboundChild);
		}
	}
}
