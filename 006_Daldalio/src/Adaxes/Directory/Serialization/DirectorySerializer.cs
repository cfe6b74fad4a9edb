/*
 * Copies the marked fields and properties of an object to and from the attributes of a directory
 * object. Serialize and Deserialize both start with ParseType, which rejects a type that lacks
 * DirectorySerializableAttribute and collects the instance members that carry
 * DirectorySerializableMemberAttribute. For each member, the attribute's schema syntax is looked
 * up, and a DataTypeConvertor picked by the member's declared type converts the value using the
 * shared formatter. Any failure inside either method reaches the caller as the inner exception of
 * a SerializationException that names the object type and the target.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Resources;
using Daldalio.Serialization;
using Daldalio.Serialization.Formatters.Binary;

using AdsEntry = Daldalio.Adaxes.Adsi.AdsPropertyEntry;
using IFormatter = Daldalio.Serialization.IFormatter;

namespace Daldalio.Adaxes.Directory.Serialization
{
	/// <summary>
	/// Provides methods for serializing and deserializing any objects to/from directory attributes.<br/>
	/// The serializable types should have custom attributes applied: check <see cref="DirectorySerializableAttribute"/> and
	/// <see cref="DirectorySerializableMemberAttribute"/>.
	/// </summary>
	public sealed class DirectorySerializer
	{
		/// <summary>
		/// Set once in the constructor and never null; every convertor this instance creates is
		/// given this formatter.
		/// </summary>
		private readonly IFormatter formatter;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectorySerializer"/> class.
		/// </summary>
		public DirectorySerializer()
			: this(new BinaryFormatter())
		{
		}

		/// <summary>
		/// Only reachable through the public constructor, which supplies a BinaryFormatter.
		/// </summary>
		private DirectorySerializer(IFormatter formatter)
		{
			if (formatter == null)
				throw new ArgumentNullException("formatter");
			this.formatter = formatter;
		}

		#endregion

		/// <summary>
		/// Serializes the object.
		/// </summary>
		/// <param name="serializableObj">The object that needs to be serialized.</param>
		/// <param name="targetObject">The object to serialize to.</param>
		/// <exception cref="DirectorySchemaItemNotFoundException">
		/// Attribute does not exist in the directory schema.</exception>
		/// <exception cref="SerializationException">Cannot serialize the object.</exception>
		public void Serialize(object serializableObj, Adaxes.Interop.Adsi.IAdmTop targetObject)
		{
			if (serializableObj == null)
				throw new ArgumentNullException("serializableObj");
			if (targetObject == null)
				throw new ArgumentNullException("targetObject");

			// The try also covers ParseType and the schema check, so a missing class attribute or
			// an unknown LDAP attribute is rethrown wrapped in a SerializationException, not as
			// its own type.
			try
			{
				List<SerializableMemberInfo> memberList = ParseType(serializableObj);

				foreach (SerializableMemberInfo serializableMi in memberList)
				{
					// Serialization resolves attributes against the service schema, not the target
					// object's server; TryGetAttributeType returns null for an unknown name, which
					// the next line turns into an exception.
					AttributeType attr = ServiceDirectorySchemaProvider.Schema.TryGetAttributeType(serializableMi.MemberAttribute.LdapAttribute);
					if (attr == null)
						throw new DirectorySchemaItemNotFoundException(
							string.Format(CultureInfo.InvariantCulture, Adsi.Resources.Strings.ErrorSchemaItemWasNotFoundTemplate,
										  serializableMi.MemberAttribute.LdapAttribute));

					Syntax syntax = attr.Syntax;

					// The convertor is chosen by the member's declared type, not the runtime type
					// of its value, and receives the schema syntax type to pick the directory
					// representation.
					DataTypeConvertor convertor = DataTypeConvertor.GetConvertor(serializableMi.Accessor.Type, formatter);
					targetObject.Put(
						serializableMi.MemberAttribute.LdapAttribute,
						convertor.ConvertToDirectoryType(serializableMi.Accessor.GetValue(serializableObj), syntax.Type));
				}
			}
			catch (Exception ex)
			{
				string path = targetObject.ADsPath;
				throw new SerializationException(String.Format(CultureInfo.CurrentCulture,
					DirectoryStrings.ErrorFailedToSerializeObjectTemplate, serializableObj.GetType(), path), ex);
			}
		}

		/// <summary>
		/// Deserializes the object.
		/// </summary>
		/// <param name="serializableObject">The object that needs to be deserialized.</param>
		/// <param name="targetObject">The object to deserialize from.</param>
		/// <exception cref="SerializationException">Cannot deserialize the object.</exception>
		public void Deserialize(object serializableObject, Adsi.IAdmObject targetObject)
		{
			if (serializableObject == null)
				throw new ArgumentNullException("serializableObject");
			if (targetObject == null)
				throw new ArgumentNullException("targetObject");

			Adaxes.Interop.Adsi.Cache.IADsPropertyList cache = (Adaxes.Interop.Adsi.Cache.IADsPropertyList)targetObject;

			try
			{
				List<SerializableMemberInfo> memberList = ParseType(serializableObject);

				// For a bound object, every mapped attribute not yet in the property cache is
				// fetched in one GetInfoEx call. For example, with three members and one already
				// cached, two names are requested. An unbound object is read only from what its
				// cache already holds.
				if (targetObject.ObjectInfo.Bound)
				{
					List<string> requested = new List<string>();

					for (int i = 0; i < memberList.Count; i++)
					{
						if (!Adsi.AdmPropertyList.IsEntryInCache(cache, memberList[i].MemberAttribute.LdapAttribute))
							requested.Add(memberList[i].MemberAttribute.LdapAttribute);
					}

					if (requested.Count > 0)
						((Adaxes.Interop.Adsi.IADs)targetObject).GetInfoEx(requested.ToArray(), 0);
				}

				// Deserialization takes its schema from the server in the target object's path.
				Directory.Connectors.IDirectoryServerInfo serverInfo = ServerInfoFactory.GetServerInfo(targetObject.ObjectInfo.Path.Server);

				foreach (SerializableMemberInfo serializableMi in memberList)
				{
					Syntax syntax = serverInfo.DirectorySchema.GetAttributeType
						(serializableMi.MemberAttribute.LdapAttribute).Syntax;

					DataTypeConvertor convertor = DataTypeConvertor.GetConvertor(serializableMi.Accessor.Type, formatter);

					// A member takes a directory value only when its entry is cached and holds at
					// least one raw value; otherwise the fallback below runs.
					bool valueNotSet = true;
					if (Adsi.AdmPropertyList.IsEntryInCache(cache, serializableMi.MemberAttribute.LdapAttribute))
					{
						// All raw values are passed to the convertor together, so it decides how a
						// multi-valued attribute maps onto the member.
						object[] values = AdsEntry.ExtractRawValues<object>((Adaxes.Interop.Adsi.Cache.IADsPropertyEntry)cache.Item(serializableMi.MemberAttribute.LdapAttribute), false);
						if (values.Length > 0)
						{
							serializableMi.Accessor.SetValue(serializableObject,
								convertor.ConvertFromDirectoryType(values, syntax.Type));
							valueNotSet = false;
						}
					}

					// Fallback order: the attribute's DefaultValue if not null, else the type
					// default for value types (0 for int, false for bool), else null. The member
					// is always overwritten, so it never keeps the value it had before the call.
					if (valueNotSet)
					{
						object defaultValue;
						if (serializableMi.MemberAttribute.DefaultValue != null)
						{
							defaultValue = serializableMi.MemberAttribute.DefaultValue;
						}
						else if (serializableMi.Accessor.Type.IsValueType)
						{
							defaultValue = Activator.CreateInstance(serializableMi.Accessor.Type);
						}
						else
						{
							defaultValue = null;
						}
						serializableMi.Accessor.SetValue(serializableObject, defaultValue);
					}
				}
			}
			catch (Exception ex)
			{
				string targetObjectName = Utils.ObjectNameHelper.GetObjectNameForErrorMessage(targetObject.ObjectInfo.Path);
				throw new SerializationException(String.Format(CultureInfo.CurrentCulture,
					DirectoryStrings.ErrorFailedToDeserializeObjectTemplate,
						serializableObject.GetType(), targetObjectName), ex);
			}
		}

		#region Non-public methods

		/// <summary>
		/// Inherit is false, so the class attribute must be on the runtime type itself. Fields are
		/// collected before properties. Static members are excluded, and reflection does not return
		/// private members declared in base classes.
		/// </summary>
		private static List<SerializableMemberInfo> ParseType(object serializableObj)
		{
			Type serializableType = serializableObj.GetType();
			object[] attrs = serializableType.GetCustomAttributes(typeof(DirectorySerializableAttribute), false);
			if (attrs.Length == 0)
				throw new SerializationException(Utils.ExceptionHelper.FormatMessage(
					DirectoryStrings.ErrorAttributeNotAppliedTemplate, typeof(DirectorySerializableAttribute), serializableObj.GetType()));

			List<SerializableMemberInfo> serializableMemberInfo = new List<SerializableMemberInfo>();

			const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

			MemberInfo[] mi = serializableType.GetFields(flags);
			serializableMemberInfo.AddRange(ParseMembers(mi));

			mi = serializableType.GetProperties(flags);
			serializableMemberInfo.AddRange(ParseMembers(mi));

			return serializableMemberInfo;
		}

		/// <summary>
		/// Members without the attribute are skipped. If a member has more than one matching
		/// attribute, only the first is used. An empty array yields an empty list.
		/// </summary>
		private static List<SerializableMemberInfo> ParseMembers(MemberInfo[] members)
		{
			object[] attrs;

			List<SerializableMemberInfo> result = new List<SerializableMemberInfo>();

			for (int i = 0; i < members.Length; i++)
			{
				attrs = members[i].GetCustomAttributes(typeof(DirectorySerializableMemberAttribute), false);
				if (attrs.Length != 0)
					result.Add(new SerializableMemberInfo(members[i], attrs[0] as DirectorySerializableMemberAttribute));
			}

			return result;
		}

		#endregion
	}
}
