using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Actions.Requests;
using Daldalio.Adaxes.Web.Core.Directory.Managers;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
	/// <summary>
	/// Represents the data transfer object for copying a generic directory object.
	/// 
	/// For more information see
	/// Adaxes API documentation. 
	/// Start topic: CopyObject method (Directory interface).
	/// </summary>
	public class CopyDirectoryObjectDto
	{
		private DirectoryPropertyCollection properties;

		/// <summary>
		/// Initializes a new instance of the <see cref="CopyDirectoryObjectDto"/> class.
		/// </summary>
		/// <param name="properties">A collection of properties to copy.</param>
		public CopyDirectoryObjectDto(DirectoryPropertyCollection properties)
		{
			// Null is accepted; no copy of the collection is made.
			this.properties = properties;
		}

		/// <summary>
		/// Gets or sets a collection of properties to copy. Use the <see cref="ActionRequestBase.Properties"/> array to specify source properties for copying. If you need, for example, to copy only a phone number and a city, then specify the <see cref="CopyDirectoryObjectDto.Properties"/> array as "P=telephoneNumber,l". If you remove this parameter, then the <see cref="CopyDirectoryObjectDto.Properties"/> array will contain all <see cref="DirectoryObjectInfo.MandatoryProperties"/> and <see cref="DirectoryObjectInfo.OptionalProperties"/>.
		/// </summary>
		public DirectoryPropertyCollection Properties { get => properties; set => properties = value; }
	}
}
