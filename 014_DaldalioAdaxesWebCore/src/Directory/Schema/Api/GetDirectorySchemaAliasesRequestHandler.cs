/*
 * Answers the alias request by walking every alias the provider returns and keeping only those
 * that at least one requested object type can hold. When no object types are given, every alias is
 * kept. For each kept alias it builds a DTO with the alias name and attribute list. It then ORs
 * together the directory-type flags of each attribute the schema resolves. The work is
 * synchronous, the result is wrapped in an already completed task, and the cancellation token is
 * never read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using MediatR;

using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Api
{
	[ServiceRegistration(typeof(IRequestHandler<GetDirectorySchemaAliasesRequest, IList<DirectoryPropertyAliasDto>>))]
	public class GetDirectorySchemaAliasesRequestHandler : IRequestHandler<GetDirectorySchemaAliasesRequest, IList<DirectoryPropertyAliasDto>>
	{
		private readonly IAttributeAliasesProvider attributeAliasesProvider;
		private readonly IDirectorySchemaOps schemaOps;

		public GetDirectorySchemaAliasesRequestHandler(IAttributeAliasesProvider attributeAliasesProvider, IDirectorySchemaOps schemaOps)
		{
			this.attributeAliasesProvider = attributeAliasesProvider ?? throw new ArgumentNullException(nameof(attributeAliasesProvider));
			this.schemaOps = schemaOps ?? throw new ArgumentNullException(nameof(schemaOps));
		}

		/// <inheritdoc/>
		public Task<IList<DirectoryPropertyAliasDto>> Handle(GetDirectorySchemaAliasesRequest request, CancellationToken cancellationToken)
		{
			if (request == null)
			{
				throw new ArgumentNullException(nameof(request));
			}

			// Aliases are added in provider order; rejected ones are simply skipped, so the list
			// can be empty.
			List<DirectoryPropertyAliasDto> result = new List<DirectoryPropertyAliasDto>();

			foreach (AttributeAlias alias in this.attributeAliasesProvider.GetAliasesAttributes())
			{
				// Check alias
				bool containsAlias = false;
				// A null or empty type list means no filtering: the alias passes without any
				// schema query.
				if (request.ObjectTypes == null || request.ObjectTypes.Count == 0)
				{
					containsAlias = true;
				}
				else
				{
					foreach (string objectType in request.ObjectTypes)
					{
						// Blank entries, for example from "user,,group", are skipped and cannot by
						// themselves accept an alias.
						if (string.IsNullOrEmpty(objectType))
						{
							continue;
						}

						foreach (string aliasProp in alias.Attributes)
						{
							// One attribute the class can contain is enough to accept the alias;
							// this break and the one below end both loops at the first match.
							if (this.schemaOps.CanObjectClassContainAttribute(objectType, aliasProp, QueryAttributeOptions.GetEverything, Adaxes.Directory.DirectoryTypes.All))
							{
								containsAlias = true;
								break;
							}
						}

						if (containsAlias)
						{
							break;
						}
					}
				}

				if (!containsAlias)
				{
					continue;
				}

				DirectoryPropertyAliasDto prop = new DirectoryPropertyAliasDto
				{
					Name = alias.Name,
					Attributes = alias.Attributes.ToArray()
				};

				foreach (var x in alias.Attributes)
				{
					// Each attribute of a kept alias is looked up again, so one alias costs one
					// schema lookup per attribute on top of the containment checks.
					var attr = this.schemaOps.GetAttribute(x, suppressNotFoundException: false);
					if (attr != null)
					{
						// Flags accumulate with OR, so an alias whose attributes belong to two
						// directory types carries both bits.
						prop.DirectoryType |= attr.DirectoryType;
					}
				}

				result.Add(prop);
			}

			Task<IList<DirectoryPropertyAliasDto>> task = Task.FromResult<IList<DirectoryPropertyAliasDto>>(result);

			return task;
		}
	}
}
