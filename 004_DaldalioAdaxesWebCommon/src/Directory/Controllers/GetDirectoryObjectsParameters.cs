namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
	using System.ComponentModel.DataAnnotations;

	/// <summary>
	/// Represents the parameters that are passed to GetDirectoryObjects method.
	/// </summary>
	public class GetDirectoryObjectsParameters
	{
		/// <summary>
		/// Immutable after construction; model binding must go through the constructor.
		/// </summary>
		private readonly DirectoryObjectKey[] keys;
		private readonly DirectoryObjectFetchParametersClientData select;

		/// <summary>
		/// Initializes a new instance of the <see cref="GetDirectoryObjectsParameters"/> class.
		/// </summary>
		/// <param name="keys">The keys.</param>
		/// <param name="select">The select.</param>
		public GetDirectoryObjectsParameters(DirectoryObjectKey[] keys, DirectoryObjectFetchParametersClientData select)
		{
			this.keys = keys;
			this.select = select;
		}

		/// <summary>
		/// Gets the directory object keys.
		/// </summary>
		/// <value>
		/// The keys.
		/// </value>
		[Required]
		public DirectoryObjectKey[] Keys
		{
			get { return this.keys; }
		}

		/// <summary>
		/// Gets the fetch parameters for directory objects.
		/// </summary>
		/// <value>
		/// The select.
		/// </value>
		public DirectoryObjectFetchParametersClientData Select
		{
			get { return this.select; }
		}
	}
}
