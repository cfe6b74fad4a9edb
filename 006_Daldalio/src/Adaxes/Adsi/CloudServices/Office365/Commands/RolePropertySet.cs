/*
 * Represents a directory role as five properties: name, description, object id and two flags. The
 * strings use the string converter, while the flags and the id are registered without one. The
 * value constructor chains to the registering constructor, assigns all five values and calls
 * MarkAllPropertiesAsUnmodified.
 */
using System;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365.Commands
{
	internal class RolePropertySet : PSPropertySet
	{
		private const string DescriptionName = "Description";
		private const string IsEnabledName = "IsEnabled";
		private const string IsSystemName = "IsSystem";
		private const string NameName = "Name";
		private const string ObjectIdName = "ObjectId";

		public RolePropertySet()
		{
			Properties.Add(DescriptionName, new PSProperty(DescriptionName, StringPSPropertyConverter.Instance));
			Properties.Add(IsEnabledName, new PSProperty(IsEnabledName));
			Properties.Add(IsSystemName, new PSProperty(IsSystemName));
			Properties.Add(NameName, new PSProperty(NameName, StringPSPropertyConverter.Instance));
			Properties.Add(ObjectIdName, new PSProperty(ObjectIdName));
		}

		/// <summary>
		/// The parameters come in a different order from the registrations, but assignment is by
		/// key, so the order here has no effect.
		/// </summary>
		public RolePropertySet(
			string name,
			Guid objectId,
			string description,
			bool isEnabled,
			bool isSystem) : this()
		{
			Properties[NameName].Value = name;
			Properties[ObjectIdName].Value = objectId;
			Properties[DescriptionName].Value = description;
			Properties[IsEnabledName].Value = isEnabled;
			Properties[IsSystemName].Value = isSystem;
			MarkAllPropertiesAsUnmodified();
		}


		public string Description
		{
			get { return Properties[DescriptionName].GetValueAs<string>(); }
		}

		/// <summary>
		/// Read as nullable even though the constructor takes a plain bool, so the type leaves room
		/// for a missing value; IsSystem and ObjectId are read the same way.
		/// </summary>
		public bool? IsEnabled
		{
			get { return Properties[IsEnabledName].GetValueAs<bool?>(); }
		}

		public bool? IsSystem
		{
			get { return Properties[IsSystemName].GetValueAs<bool?>(); }
		}

		public string Name
		{
			get { return Properties[NameName].GetValueAs<string>(); }
		}

		public Guid? ObjectId
		{
			get { return Properties[ObjectIdName].GetValueAs<Guid?>(); }
		}
	}
}
