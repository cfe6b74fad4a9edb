using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
	/// <summary>
	/// Describes a request to perform an operation on a directory object.
	/// </summary>
	public abstract class DirectoryObjectOperationRequest : OperationRequest, IDirectoryObjectOperationRequest
	{
		/// <summary>
		/// Gets or sets information about the directory object on which the operation will be
		/// performed.
		/// </summary>
		[Required]
		public DirectoryObjectKey DirectoryObject { get; set; }

		/// <summary>
		/// Gets the object on which the operation will be performed.
		/// </summary>
		public DirectoryObjectKey GetOperationObject() => this.DirectoryObject;
	}

	/// <summary>
	/// Provides a base class for representing a request whose handling is related to a particular
	/// directory object.
	/// </summary>
	public abstract class DirectoryObjectRequestBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryObjectRequestBase"/> class.
		/// </summary>
		protected DirectoryObjectRequestBase() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryObjectRequestBase"/> class
		/// referencing the specified directory object.
		/// </summary>
		/// <param name="directoryObject">
		/// A <see cref="DirectoryObjectKey"/> instance that references the directory object to be
		/// used to handle the request.
		/// </param>
		protected DirectoryObjectRequestBase(DirectoryObjectKey directoryObject)
		{
			// The parameterless constructor leaves the key null; a null key is only rejected
			// later, through the Required attribute on the property.
			this.directoryObject = directoryObject;
		}

		private DirectoryObjectKey directoryObject;

		/// <summary>
		/// Gets or sets the identifier of the directory object.
		/// </summary>
		[Required]
		public DirectoryObjectKey DirectoryObject { get => this.directoryObject; set => this.directoryObject = value; }
	}
}
