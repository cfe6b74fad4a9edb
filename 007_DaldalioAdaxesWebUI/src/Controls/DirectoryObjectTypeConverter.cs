using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Web.Directory;

using Resources;

namespace Daldalio.Adaxes.Web.UI.Controls
{
	/// <summary>
	/// Represents a converter of the <see cref="DirectoryObjectType"/> objects.
	/// </summary>
	public class DirectoryObjectTypeConverter: System.Web.Script.Serialization.JavaScriptConverter
	{
		private const string fieldName = "Name";
		private const string fieldIcon = "Icon";
		private const string fieldDisabledIcon = "DisabledIcon";

		/// <summary>
		/// Only DirectoryObjectType values are handled, because this converter only serializes
		/// object types for the client.
		/// </summary>
		private static readonly Type[] supportedTypes = new Type[] { typeof(DirectoryObjectType) };

		/// <summary>
		/// Gets the collection of <see cref="System.Type"/> objects supported
		/// by the converter.
		/// </summary>
		/// <value>An <see cref="IEnumerable&lt;Type&gt;"/> representing the collection.</value>
		public override IEnumerable<Type> SupportedTypes
		{
			get
			{
				return supportedTypes;
			}
		}

		/// <summary>
		/// Deserialization is not supported.
		/// </summary>
		/// <exception cref="NotSupportedException">Always thrown.</exception>
		public override object Deserialize(
			IDictionary<string, object> dictionary,
			Type type,
			System.Web.Script.Serialization.JavaScriptSerializer serializer)
		{
			// Object types only travel from server to client, so any attempt to read one back
			// fails.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Serializes the specified object into a dictionary.
		/// </summary>
		/// <param name="obj">The object to serialize.</param>
		/// <param name="serializer">The <see cref="JavaScriptSerializer"/> to use.</param>
		/// <returns>An <see cref="IDictionary&lt;String,Object&gt;"/> instance of property data stored as name/value pairs.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="obj"/> is a <see langword="null"/> reference.
		/// <para>--or--</para>
		/// <para><paramref name="serializer"/> is a <see langword="null"/> reference.</para></exception>
		/// <exception cref="InvalidOperationException"><paramref name="obj"/> is not a supported object.</exception>
		public override IDictionary<string, object> Serialize(
			object obj,
			System.Web.Script.Serialization.JavaScriptSerializer serializer)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			if (serializer == null)
			{
				throw new ArgumentNullException("serializer");
			}

			DirectoryObjectType objectType = obj as DirectoryObjectType;
			if (objectType == null)
			{
				string message = string.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorTypeNotSupportedTemplate,
					obj.GetType().FullName);
				throw new InvalidOperationException(message);
			}

			Dictionary<string, object> result = new Dictionary<string, object>();
			// Name is always present; each icon entry is added only when its URL is non-empty, so
			// client code must handle missing Icon and DisabledIcon keys.
			result.Add(DirectoryObjectTypeConverter.fieldName, objectType.Name);

			string icon = objectType.GetIcon(DirectoryObjectIconType.Small);

			if (!string.IsNullOrEmpty(icon))
			{
				result.Add(DirectoryObjectTypeConverter.fieldIcon, icon);
			}

			string disabledIcon = objectType.GetIcon(DirectoryObjectIconType.SmallDisabled);

			if (!string.IsNullOrEmpty(disabledIcon))
			{
				result.Add(DirectoryObjectTypeConverter.fieldDisabledIcon, disabledIcon);
			}

			return result;
		}
	}
}
