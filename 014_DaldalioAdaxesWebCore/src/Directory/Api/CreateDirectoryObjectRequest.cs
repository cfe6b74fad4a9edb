using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

using MediatR;

using Microsoft.AspNetCore.Http;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Operations;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
	/// <summary>
	/// Describes a request to create a new directory object.
	/// </summary>
	public class CreateDirectoryObjectRequest : OperationRequest, IRequestWithObjectModifications
	{
		/// <summary>
		/// Gets or sets the object type of new object.
		/// </summary>
		[Required]
		public string ObjectType { get; set; }

		/// <summary>
		/// Gets or sets the information about the container where the object will be created.
		/// </summary>
		[Required]
		public DirectoryObjectKey CreateIn { get; set; }

		/// <summary>
		/// Gets or sets the copy options of new object.
		/// </summary>
		public CopyObjectOptionsDto CopyOptions { get; set; }

		/// <summary>
		/// Gets or sets the modifications for the new object's properties.
		/// </summary>
		public DirectoryPropertyModificationDto[] Properties { get; set; }

		/// <summary>
		/// Gets or sets additional modifications for M365 related properties.
		/// Only the 'admO365StagedDistributionList' property supports batch modifications.
		/// Use the <see cref="Properties"/> modifications for other M365 properties.
		/// </summary>
		[Obsolete("Add modifications to Properties for M365 related properties.")]
		public M365PropertiesModificationLegacyDto M365 { get; set; }

		/// <summary>
		/// Gets or sets the data of the new object's photo.
		/// </summary>
		public byte[] Photo { get; set; }
	}

	/// <summary>
	/// Defines a request handler for <see cref="CreateDirectoryObjectRequest"/>s.
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<CreateDirectoryObjectRequest, OperationResult>))]
	public class CreateDirectoryObjectRequestHandler(IDirectoryObjectRequestHandlerContext context)
		: DirectoryObjectRequestHandlerBase(context), IRequestHandler<CreateDirectoryObjectRequest, OperationResult>
	{
		/// <inheritdoc />
		public Task<OperationResult> Handle(CreateDirectoryObjectRequest request, CancellationToken cancellationToken)
		{
			// The task is returned directly without await, so exceptions surface to the caller
			// through the returned task.
			return this.Context.OperationExecutor.ExecuteOperationAsync<CreateDirectoryObjectRequest, CreateDirectoryObjectOperation>(request);
		}
	}
}
