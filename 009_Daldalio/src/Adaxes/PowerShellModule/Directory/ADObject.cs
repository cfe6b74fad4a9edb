/*
 * Directory object entity identified by an optional AdsPath, with typed getters over the inherited
 * property bag keyed by the constants below. The path is fixed at construction. When no path is
 * given, ToString falls back to the base text.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	[TypeDescriptor(typeof(ADObjectTypeDescriptor))]
	public class ADObject : ADEntity
	{
		public ADObject()
		{ }

		/// <summary>
		/// Null paths are rejected here; the parameterless constructor is the way to build an
		/// object with no path.
		/// </summary>
		public ADObject(AdsPath adsPath)
		{
			if (adsPath == null)
				throw new ArgumentNullException("adsPath");

			this.adsPath = adsPath;
		}

		public override string ToString()
		{
			if (adsPath != null)
				return adsPath.Path;
			return base.ToString();
		}

		#region Properties

		public AdsPath AdsPath
		{
			get
			{ return adsPath; }
		}

		public string DistinguishedName
		{
			get
			{ return (string)GetPropertyValue(DistinguishedNamePropertyName); }
		}

		public string Name
		{
			get { return (string)GetPropertyValue(NamePropertyName); }
		}

		/// <summary>
		/// objectClass may arrive as one string or as an array. For an array the last element is
		/// returned, e.g. {"top", "person", "user"} gives "user", and an empty array gives null.
		/// Any other value type makes the array cast throw.
		/// </summary>
		public string ObjectClass
		{
			get
			{
				var propertyValue = GetPropertyValue(ObjectClassPropertyName);
				if (propertyValue == null)
					return null;

				string strValue = propertyValue as string;
				if (strValue != null)
					return strValue;

				object[] arValues = (object[])propertyValue;
				if (arValues.Length == 0)
					return null;

				// last value of objectClass attribute
				return (string)arValues[arValues.Length - 1];
			}
		}

		public Guid? ObjectGuid
		{
			get
			{ return (Guid?)GetPropertyValue(ObjectGuidPropertyName); }
			set
			{
				if (value == null)
					SetPropertyValue("objectGuid", null);
				else
					SetPropertyValue("objectGuid", value);
			}
		}

		/// <summary>
		/// A missing value is reported as OnPremise, so entities without a DirectoryType property
		/// still return a type.
		/// </summary>
		public DirectoryType DirectoryType
		{
			get
			{
				var value = GetPropertyValue(DirectoryTypePropertyName);
				if (value == null)
					return DirectoryType.OnPremise;
				else
					return (DirectoryType)value;
			}
		}

		internal const string DescriptionPropertyName = "Description";
		internal const string DisplayNamePropertyName = "DisplayName";
		internal const string DistinguishedNamePropertyName = "DistinguishedName";
		internal const string NamePropertyName = "Name";
		internal const string ObjectClassPropertyName = "ObjectClass";
		internal const string ObjectGuidPropertyName = "ObjectGUID";

		internal const string DeletedPropertyName = "Deleted";
		internal const string CNPropertyName = "CN";
		internal const string ModifiedPropertyName = "Modified";
		internal const string ProtectedFromAccidentalDeletionPropertyName =
			"ProtectedFromAccidentalDeletion";
		internal const string CreatedPropertyName = "Created";
		internal const string LastKnownParentaPropertyName = "LastKnownParent";
		internal const string ObjectCategoryPropertyName = "ObjectCategory";
		internal const string DirectoryTypePropertyName = "DirectoryType";
		internal const string AdsPathPropertyName = "AdsPath";
		internal const string WhenChangedPropertyName = "WhenChanged";
		internal const string WhenCreatedPropertyName = "WhenCreated";

		#endregion

		private readonly AdsPath adsPath;
	}
}
