/*
 * Reads and writes the adaptee's named string properties and layers bool, XML and JSON encodings
 * on that string form. Typed getters return null or default for a missing, empty or unparseable
 * value. Setters store null when given null. ReadProperties and WriteProperties trace their calls,
 * and COM errors throughout are normalized before rethrow.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using System.Text;
using Daldalio.Adaxes.Utils.Json;
using LogStrings = Daldalio.Adaxes.Web.Core.Utils.LogStrings;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory;

[ServiceRegistration(typeof(IUserOwnProperties))]
public class UserOwnProperties : BaseAdmTopAdapter<IAdmUserOwnProperties>, IUserOwnProperties
{
	public UserOwnProperties(
		IAdmTop adaptee,
		AdmTopAdapterContext context
	) : base(adaptee, context) { }

	public string GetStringProperty(string propertyName)
	{
		ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

		try
		{
			return Adaptee.GetProperty(propertyName);
		}
		catch (COMException ex)
		{
			// This one COM error code is treated as an absent property and mapped to null. Every
			// other COM error is normalized and rethrown.
			if (ex.ErrorCode == unchecked((int)0x8000500D))
			{
				return null;
			}

			throw this.Context.AdsiConvert.NormalizeException(ex);
		}
	}

	public bool? GetBoolProperty(string propertyName)
	{
		var str = GetStringProperty(propertyName);

		if (string.IsNullOrEmpty(str))
		{
			return null;
		}

		bool value;
		// TryParse accepts "true" or "false" in any letter case, ignoring surrounding whitespace.
		// Anything else, such as "yes", gives null rather than false.
		if (!bool.TryParse(str, out value))
		{
			return null;
		}

		return value;
	}

	public T GetXmlSerializedProperty<T>(string propertyName)
	{
		var str = GetStringProperty(propertyName);

		if (string.IsNullOrEmpty(str))
		{
			return default;
		}

		// The text is re-encoded as UTF-8 bytes so the XmlReader can read it from a stream.
		var bytes = Encoding.UTF8.GetBytes(str);
		var serializer = new XmlSerializer(typeof(T));

		using var stream = new MemoryStream(bytes);
		using var xmlReader = XmlReader.Create(stream);
		try
		{
			// Every deserialization failure maps to default, so malformed data looks the same to
			// callers as an unset property.
			return (T)serializer.Deserialize(xmlReader);
		}
		catch (Exception)
		{
			return default;
		}
	}

	public T GetJsonSerializedProperty<T>(string propertyName)
	{
		var str = GetStringProperty(propertyName);
		if (string.IsNullOrEmpty(str))
		{
			return default;
		}

		try
		{
			return JsonSerializationHelper.Deserialize<T>(str);
		}
		catch (Exception)
		{
			return default;
		}
	}

	public void SetProperty(string propertyName, string propertyValue)
	{
		ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

		try
		{
			Adaptee.SetProperty(propertyName, propertyValue);
		}
		catch (COMException ex)
		{
			throw this.Context.AdsiConvert.NormalizeException(ex);
		}
	}

	public void SetProperty(string propertyName, bool? propertyValue)
	{
		ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

		// bool.ToString writes "True" or "False", which GetBoolProperty parses back. A null value
		// stores a null string.
		SetProperty(propertyName, propertyValue?.ToString());
	}

	public void SetXmlSerializedProperty<T>(string propertyName, T propertyValue)
	{
		ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

		// object.Equals with null works for an unconstrained T: null references and empty
		// nullables match, while other value types never do.
		if (object.Equals(propertyValue, null))
		{
			SetProperty(propertyName, (string)null);
			return;
		}

		var serializer = new XmlSerializer(typeof(T));

		byte[] bytes;
		using (var stream = new MemoryStream())
		{
			serializer.Serialize(stream, propertyValue);
			bytes = stream.ToArray();
		}

		// The serialized bytes are decoded as UTF-8 so the XML is stored as plain text.
		SetProperty(propertyName, Encoding.UTF8.GetString(bytes));
	}

	public void SetJsonSerializedProperty<T>(string propertyName, T propertyValue)
	{
		ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

		if (object.Equals(propertyValue, null))
		{
			SetProperty(propertyName, (string)null);
			return;
		}

		var str = JsonSerializationHelper.Serialize<T>(propertyValue);

		SetProperty(propertyName, str);
	}

	public string[] GetAllPropertyNames()
	{
		return this.GetAdapteeAs<IAdmUserOwnProperties2>(result => result.PingIAdmUserOwnProperties2(), false).GetAllPropertyNames();
	}

	public void ReadProperties()
	{
		try
		{
			// Only COMException is caught, so other exceptions propagate without the exit trace or
			// normalization.
			this.Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmUserOwnProperties.ReadProperties");
			Adaptee.ReadProperties();
			this.Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmUserOwnProperties.ReadProperties");
		}
		catch (COMException ex)
		{
			this.Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmUserOwnProperties.ReadProperties", ex);
			throw this.Context.AdsiConvert.NormalizeException(ex);
		}
	}

	public void WriteProperties()
	{
		try
		{
			this.Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmUserOwnProperties.WriteProperties");
			Adaptee.WriteProperties();
			this.Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmUserOwnProperties.WriteProperties");
		}
		catch (COMException ex)
		{
			this.Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmUserOwnProperties.WriteProperties", ex);
			throw this.Context.AdsiConvert.NormalizeException(ex);
		}
	}
}
