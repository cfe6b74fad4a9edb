using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Directory;

using Resources;

namespace Daldalio.Adaxes.Web.UI.Controls
{
	/// <summary>
	/// Represents a converter of the <see cref="DirectoryObjectInfo"/> objects.
	/// </summary>
	public class DirectoryObjectInfoConverter : System.Web.Script.Serialization.JavaScriptConverter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryObjectInfoConverter"/>.
		/// </summary>
		public DirectoryObjectInfoConverter() : base()
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryObjectInfoConverter"/>.
		/// </summary>
		/// <param name="propertiesToSerialize">Collection of names of object properties to be serialized.</param>
		public DirectoryObjectInfoConverter(ICollection<string> propertiesToSerialize) : base()
		{
			// A null collection leaves the list empty, in which case Serialize writes no
			// Properties entry at all.
			if (propertiesToSerialize != null)
			{
				this.propertiesToSerialize.AddRange(propertiesToSerialize);
			}
		}

		private const string fieldName = "Name";
		private const string fieldParent = "Parent";
		private const string fieldPath = "Path";
		private const string fieldType = "Type";
		private const string fieldDisabled = "Disabled";
		private const string fieldProperties = "Properties";

		private readonly List<string> propertiesToSerialize = new List<string>();

		private static readonly Type[] supportedTypes = new Type[] { typeof(DirectoryObjectInfo) };

		/// <summary>
		/// Gets the collection of <see cref="System.Type"/> objects supported
		/// by the converter.
		/// </summary>
		/// <value>An <see cref="IEnumerable&lt;Type&gt;"/> representing the collection.</value>
		public override IEnumerable<System.Type> SupportedTypes
		{
			get
			{
				return supportedTypes;
			}
		}

		/// <summary>
		/// Gets a collection names of properties that need to be serialized.
		/// </summary>
		/// <value>An <see cref="ICollection&lt;String&gt;"/> representing the collection.</value>
		public ICollection<string> PropertiesToSerialize
		{
			get
			{
				return this.propertiesToSerialize;
			}
		}

		/// <summary>
		/// Converts the provided dictionary into an object of the specified type.
		/// </summary>
		/// <param name="dictionary">An <see cref="IDictionary&lt;String,Object&gt;"/> instance of property data with name/value pairs.</param>
		/// <param name="type">The type of the object to create.</param>
		/// <param name="serializer">The <see cref="JavaScriptSerializer"/> to use.</param>
		/// <returns>The deserialized object.</returns>
		/// <exception cref="ArgumentNullException"><para><paramref name="dictionary"/> is a <see langword="null"/> reference.</para>
		/// <para>--or--</para>
		/// <para><paramref name="type"/> is a <see langword="null"/> reference.</para>
		/// <para>--or--</para>
		/// <para><paramref name="serializer"/> is a <see langword="null"/> reference.</para></exception>
		/// <exception cref="InvalidOperationException"><paramref name="type"/> is not supported type.</exception>
		public override object Deserialize(IDictionary<string, object> dictionary,
		                                   System.Type type,
		                                   System.Web.Script.Serialization.JavaScriptSerializer serializer)
		{
			if (dictionary == null)
			{
				throw new ArgumentNullException("dictionary");
			}
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			if (serializer == null)
			{
				throw new ArgumentNullException("serializer");
			}

			// Only an exact DirectoryObjectInfo is accepted; derived types are refused as well.
			if (type != typeof(DirectoryObjectInfo))
			{
				string message = string.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorTypeNotSupportedTemplate,
					type.FullName);
				throw new InvalidOperationException(message);
			}

			object o;
			string name = null;
			if (dictionary.TryGetValue(DirectoryObjectInfoConverter.fieldName, out o))
			{
				// A missing key or a non-string value both leave the field null.
				name = o as string;
			}
			string parent = null;
			if (dictionary.TryGetValue(DirectoryObjectInfoConverter.fieldParent, out o))
			{
				parent = o as string;
			}
			string path = null;
			if (dictionary.TryGetValue(DirectoryObjectInfoConverter.fieldPath, out o))
			{
				path = o as string;
			}
			string objectType = null;
			if (dictionary.TryGetValue(DirectoryObjectInfoConverter.fieldType, out o))
			{
				objectType = o as string;
			}

			DirectoryObjectInfo obj = new DirectoryObjectInfo(path, objectType, name, parent);
			if (dictionary.TryGetValue(DirectoryObjectInfoConverter.fieldDisabled, out o))
			{
				// Throws if the client sends a Disabled value that is not a boolean.
				obj.Disabled = (bool) o;
			}

			if (dictionary.TryGetValue(DirectoryObjectInfoConverter.fieldProperties, out o))
			{
				IDictionary<string, object> properties = o as IDictionary<string, object>;
				if (properties != null)
				{
					// Serialize writes property names in lower case, so a round trip brings them
					// back under those lower-case keys.
					foreach (KeyValuePair<string, object> item in properties)
					{
						ICollection values = item.Value as ICollection;
						// Only entries that arrive as collections are kept; scalar property values
						// are silently dropped.
						if (values != null)
						{
							// Single-valued or multi-valued properties
							obj[item.Key] = new ArrayList(values);
						}
					}
				}
			}

			return obj;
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
		public override IDictionary<string, object> Serialize(object obj,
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

			DirectoryObjectInfo info = obj as DirectoryObjectInfo;
			if (info == null)
			{
				string message = string.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorTypeNotSupportedTemplate,
					obj.GetType().FullName);
				throw new InvalidOperationException(message);
			}

			Dictionary<string,object> result = new Dictionary<string, object>();
			// Name and Type are always written, even when null, while Parent, Path and Disabled
			// are left out when null or false to keep the payload small.
			result.Add(DirectoryObjectInfoConverter.fieldName, info.Name);
			
			if (info.Parent != null)
			{
				result.Add(DirectoryObjectInfoConverter.fieldParent, info.Parent);
			}

			if (info.Path != null)
			{
				result.Add(DirectoryObjectInfoConverter.fieldPath, info.Path.ToString());
			}

			result.Add(DirectoryObjectInfoConverter.fieldType, info.Type);
			if (info.Disabled)
			{
				result.Add(DirectoryObjectInfoConverter.fieldDisabled, info.Disabled);
			}
				
			if (this.PropertiesToSerialize.Count > 0)
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				
				foreach (string propertyName in this.PropertiesToSerialize)
				{
					object value = info[propertyName];
					if (value != null)
					{
						// Names are lower-cased, so "objectGUID" and "objectGuid" both come out as
						// "objectguid", and a later duplicate overwrites the earlier value.
						string serializedPropertyName = propertyName.ToLowerInvariant();
						
						// Single-valued or multi-valued properties
						properties[serializedPropertyName] = value;
					}
				}

				// Present whenever a property list was configured, even if it is empty because
				// every value was null.
				result.Add(DirectoryObjectInfoConverter.fieldProperties, properties);
			}

			return result;
		}
	}
}
