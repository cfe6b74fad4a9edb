using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Api
{
	/// <summary>
	/// Returns the configured attribute aliases that apply to at least one of the requested object
	/// types; with no types given, every alias not in the ignore list is returned.
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<GetAliasesRequest, IList<PropertyAliasDto>>))]
	public class GetAliasesRequestHandler :
		IRequestHandler<GetAliasesRequest, IList<PropertyAliasDto>>
	{
		/// <summary>
		/// Aliases with these names are never returned, whatever object types are requested. The
		/// match ignores case.
		/// </summary>
		private static readonly HashSet<string> aliasesToIgnore = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"verificationcode",
			"mobilenumber",
			"smstext",
		};

		private readonly IAttributeAliasesProvider attributeAliasesProvider;
		private readonly IDirectorySchemaOps schemaOps;

		public GetAliasesRequestHandler(
			IAttributeAliasesProvider attributeAliasesProvider,
			IDirectorySchemaOps schemaOps)
		{
			this.attributeAliasesProvider = attributeAliasesProvider ?? throw new ArgumentNullException(nameof(attributeAliasesProvider));
			this.schemaOps = schemaOps ?? throw new ArgumentNullException(nameof(schemaOps));
		}

		public Task<IList<PropertyAliasDto>> Handle(GetAliasesRequest request, CancellationToken cancellationToken)
		{
			if (request == null)
			{
				throw new ArgumentNullException(nameof(request));
			}

			List<PropertyAliasDto> result = new List<PropertyAliasDto>();

			foreach (AttributeAlias alias in attributeAliasesProvider.GetAliasesAttributes())
			{
				if (aliasesToIgnore.Contains(alias.Name))
				{
					continue;
				}

				// filter aliases based on check object types

				bool available = false;
				// A null or empty type list means no filtering, so every remaining alias counts as
				// available.
				if (request.ObjectTypes == null || request.ObjectTypes.Count == 0)
				{
					available = true;
				}
				else
				{
					foreach(string objectTypeName in request.ObjectTypes)
					{
						// Blank type names are skipped. If every requested name is blank, no alias
						// is available and the result is empty.
						if (string.IsNullOrEmpty(objectTypeName))
						{
							continue;
						}

						foreach (string attrName in alias.Attributes)
						{
							// One attribute that the type may hold, as required or optional, is
							// enough to make the alias available; the loops stop at the first
							// match.
							if (schemaOps.CanObjectClassContainAttribute(
								objectTypeName,
								attrName,
								QueryAttributeOptions.GetRequiredAttributes | QueryAttributeOptions.GetOptionalAttributes,
								DirectoryTypes.All))
							{
								available = true;
								break;
							}
						}

						if (available)
						{
							break;
						}
					}
				}

				if (!available)
				{
					continue;
				}

				var item = new PropertyAliasDto
				{
					Name = alias.Name,
					Properties = alias.Attributes.ToArray()
				};

				foreach(string attrName in alias.Attributes)
				{
					// Attributes not found in the schema are skipped and add no directory type.
					Daldalio.Adaxes.Directory.Schema.AttributeType attr = schemaOps.GetAttribute(attrName, true);
					if (attr != null)
					{
						// The alias directory type is the bitwise union of its attributes' types.
						// It stays zero when no attribute is found.
						item.DirectoryType |= attr.DirectoryType;
					}
				}

				result.Add(item);
			}

			return Task.FromResult((IList<PropertyAliasDto>)result);
		}
	}
}
