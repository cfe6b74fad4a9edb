/*
 * Holds one server access-control entry as either a directory object reference or a server host
 * name. Both properties share one backing field, so setting one clears the other.
 */
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public class AccessControlForServersItemDto
	{
		/// <summary>
		/// Each getter returns null when the stored value is of the other kind, and WhenWritingNull
		/// then leaves that property out of the JSON.
		/// </summary>
		private object data;

		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public DirectoryObjectReferenceDto Object
		{
			get => data as DirectoryObjectReferenceDto;
			set => data = value;
		}

		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public string ServerHostName
		{
			get => data as string;
			set => data = value;
		}
	}
}
