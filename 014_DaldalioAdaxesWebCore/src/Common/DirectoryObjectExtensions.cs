using System.Globalization;
using Daldalio.Adaxes.Web.Core.Common.Errors;

namespace Daldalio.Adaxes.Web.Core.Common
{
	/// <summary>
	/// Extension methods for <see cref="IDirectoryObject"/>.
	/// </summary>
	public static class DirectoryObjectExtensions
	{
		/// <summary>
		/// Casts the object like <see cref="IDirectoryObject.As{T}"/>; an object of the wrong kind
		/// fails with the message built from <paramref name="errorTemplate"/> and the object's DN.
		/// </summary>
		public static T As<T>(this IDirectoryObject directoryObject, string errorTemplate)
		{
			try
			{
				return directoryObject.As<T>();
			}
			catch (InappropriateDirectoryObjectException ex)
			{
				throw new InappropriateDirectoryObjectException(
					string.Format(CultureInfo.CurrentCulture, errorTemplate, directoryObject.GetObjectDN()), ex);
			}
		}
	}
}
