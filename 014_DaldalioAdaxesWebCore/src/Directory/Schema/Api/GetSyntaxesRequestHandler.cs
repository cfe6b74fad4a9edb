/*
 * Answers the parameterless GetEmptyRequest for syntax DTOs by reading every syntax from the
 * schema operations and converting each one with ToDto.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Directory.Schema.Syntaxes.Dto;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Api
{
	/// <summary>
	/// Returns syntaxes of LDAP schema.
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<GetEmptyRequest<SyntaxDto[]>, SyntaxDto[]>))]
	public class GetSyntaxesRequestHandler :
		IRequestHandler<GetEmptyRequest<SyntaxDto[]>, SyntaxDto[]>
	{
		private readonly IDirectorySchemaOps schema;

		public GetSyntaxesRequestHandler(IDirectorySchemaOps schema)
		{
			this.schema = schema;
		}

		public Task<SyntaxDto[]> Handle(GetEmptyRequest<SyntaxDto[]> request, CancellationToken cancellationToken)
		{
			var items = schema.GetSyntaxes();
			// The array is sized from the schema list, so index i of the result matches index i of
			// the source.
			var syntaxes = new SyntaxDto[items.Count];

			for (int i = 0; i < items.Count; i++)
			{
				syntaxes[i] = items[i].ToDto();
			}

			return Task.FromResult(syntaxes);
		}
	}
}
