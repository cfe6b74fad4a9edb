using System;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands
{
	/// <summary>
	/// A custom command as the web interface sees it: the object types it runs on and its
	/// parameters.
	/// </summary>
	public interface ICustomCommand : IDirectoryObject
	{
		Guid CustomCommandId { get; }

		/// <summary>
		/// The object type the command is defined for.
		/// </summary>
		string ObjectType { get; }

		/// <summary>
		/// A second object type the command also runs on; may be null.
		/// </summary>
		string AdditionalObjectType { get; }

		/// <summary>
		/// The command's parameters, value references in them resolved against
		/// <paramref name="valueRefsResolveObject"/>, with <paramref name="defaultValues"/> as
		/// their defaults.
		/// </summary>
		ParameterInfoDtoBase[] GetParameters(IDirectoryObject valueRefsResolveObject, ParameterValueDtoBase[] defaultValues);
	}
}
