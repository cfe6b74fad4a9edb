/*
 * Resolves a list of value-reference templates against one directory object and returns one value
 * per template, in template order. The object is either loaded by its id or, when the id denotes
 * an unbound child, obtained with a name taken from the request's properties. Any property
 * modifications in the request are handed to a property handler together with that object before a
 * template is resolved. A failure on any template aborts the whole request with an
 * InvalidRequestException naming that template.
 */
using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.PropertyValues;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Resources;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Api
{
	/// <summary>
	/// Handles the ResolveValueReferenceRequest message.
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<ResolveValueReferenceRequest, object[]>))]
	public class ResolveValueReferenceRequestHandler :
		DirectoryObjectRequestHandlerBase,
		IRequestHandler<ResolveValueReferenceRequest, object[]>
	{
		private readonly IValueReferenceUtils valueReferenceUtils;

		private readonly IDirectoryPropertyValueHandlerFactory propertyHandlerFactory;


		/// <summary>
		/// Initializes the <see cref="ResolveValueReferenceRequestHandler"/> instance.
		/// </summary>
		/// <param name="context">The directory object request handler context.</param>
		/// <param name="valueReferenceUtils">The factory for instantiating value reference helper.</param>
		/// <param name="propertyHandlerFactory">The directory property handler factory.</param>
		public ResolveValueReferenceRequestHandler(
			IDirectoryObjectRequestHandlerContext context,
			IValueReferenceUtils valueReferenceUtils,
			IDirectoryPropertyValueHandlerFactory propertyHandlerFactory) : base(context)
		{
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}
			this.valueReferenceUtils = valueReferenceUtils;
			this.propertyHandlerFactory = propertyHandlerFactory;
		}

		/// <inheritdoc/>
		public async Task<object[]> Handle(
			ResolveValueReferenceRequest request,
			CancellationToken cancellationToken)
		{
			if (request == null)
			{
				throw new ArgumentNullException(nameof(request));
			}
			// Capacity matches the template count, since each template adds exactly one value or
			// an exception ends the loop.
			List<object> result = new List<object>(request.Templates.Length);

			ChildDirectoryObjectInfo unboundObjInfo;
			IDirectoryObject dirObj;
			if (IsUnboundChild(request.ResolveFor.Id, out unboundObjInfo))
			{
				string childName = null;
				if (request.ResolveFor.Properties != null)
				{
					var objectClass = this.Context.SchemaOps.GetObjectClass(unboundObjInfo.ObjectType, true);
					// The name is looked up under the object class's RDN attribute, falling back
					// to "cn" when the schema returns no class for the type; a property called
					// "name" is accepted too, in any letter case.
					string rdnAttributeName = objectClass?.RdnAttribute.ItemName ?? "cn";
					foreach (DirectoryPropertyModificationDto propMod in request.ResolveFor.Properties)
					{
						if (StringComparer.OrdinalIgnoreCase.Equals(rdnAttributeName, propMod.PropertyName) ||
							StringComparer.OrdinalIgnoreCase.Equals("name", propMod.PropertyName))
						{
							// Only the first value is taken, and only if it is a string; the first
							// matching modification ends the search. If none matches, the child is
							// requested with a null name.
							childName = propMod.Values.FirstOrDefault() as string;
							break;
						}
					}
				}
				dirObj = await this.GetUnboundChildAsync(unboundObjInfo, childName);
			}
			else
			{
				dirObj = await this.GetDirectoryObjectAsync(request.ResolveFor.Id);
			}

			if (request.ResolveFor.Properties != null)
			{
				// Keys ignore letter case and TryAdd keeps the first entry, so a later "Title"
				// after "title" is dropped.
				IDictionary<string, DirectoryPropertyModificationDto> propsDict =
							new Dictionary<string, DirectoryPropertyModificationDto>(StringComparer.OrdinalIgnoreCase);
						foreach (DirectoryPropertyModificationDto propMod in request.ResolveFor.Properties)
						{
							propsDict.TryAdd(propMod.PropertyName, propMod);
						}

						// A new handler is created for each request and given dirObj, the same
						// object the templates below are resolved against.
						IDirectoryPropertyValueHandler propertyHandler = this.propertyHandlerFactory.Create();
						
						propertyHandler.SetModifications(propsDict, dirObj);
			}
			
			for (int i = 0; i < request.Templates.Length; i++)
			{
				var template = request.Templates[i];
				try
				{
					object resultValue;
					// An Unknown result type calls the overload that takes no result type; any
					// other type is passed on with no extra options.
					if (template.ResultType == DirectoryValueType.Unknown)
					{
						resultValue = this.valueReferenceUtils.Resolve(
							template.Template,
							dirObj,
							template.PropertyName);
					}
					else
					{
						resultValue = this.valueReferenceUtils.Resolve(
							template.Template,
							dirObj,
							template.PropertyName,
							template.ResultType,
							ResolveValueReferenceOptions.None);
					}

					result.Add(resultValue);
				}
				catch (Exception e)
				{
					// Only the caught exception's message goes into the localized text, next to
					// the template; the exception itself is not attached, and values resolved for
					// earlier templates are discarded.
					throw new InvalidRequestException(string.Format(CultureInfo.CurrentCulture,
						Strings.ErrorResolveValRefsTemlate,
						template.Template,
						e.Message));
				}

				
			}
			return result.ToArray();
		}
	}
}
