/*
 * Describes one Active Directory access control entry as a set of named PowerShell properties. The
 * constructor registers each field in the inherited Properties collection, and each typed accessor
 * reads or writes the entry with the same name constant. AccessRights goes through an enum
 * converter for ActiveDirectoryRights. ExtendedRights, ChildObjectTypes and Properties use the
 * shared string-array converter. InheritedObjectType is registered without a converter. Renaming a
 * constant changes both the collection key and the PowerShell property name together.
 */
using System.DirectoryServices;

using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	internal class ADAcePropertySet : AcePropertySet
	{
		public const string AccessRightsName = "AccessRights";
		public const string ExtendedRightsName = "ExtendedRights";
		public const string ChildObjectTypesName = "ChildObjectTypes";
		public const string InheritedObjectTypeName = "InheritedObjectType";
		public const string PropertiesName = "Properties";

		internal const string SendAsExtendedRightName = "Send-As";

		/// <summary>
		/// One static instance is shared by every entry and converts between PowerShell values and
		/// ActiveDirectoryRights flags.
		/// </summary>
		private static readonly EnumPSPropertyConverter ADAccessRightsConverter =
			new EnumPSPropertyConverter(typeof(ActiveDirectoryRights));

		public ADAcePropertySet()
		{
			Properties.Add(
				AccessRightsName,
				new PSProperty(AccessRightsName, ADAccessRightsConverter));

			Properties.Add(
				ExtendedRightsName,
				new PSProperty(
					ExtendedRightsName,
					PrimitivesPSPropertyConverter.StringsConverter));

			Properties.Add(
				ChildObjectTypesName,
				new PSProperty(
					ChildObjectTypesName,
					PrimitivesPSPropertyConverter.StringsConverter));

			Properties.Add(
				InheritedObjectTypeName,
				new PSProperty(InheritedObjectTypeName));

			// Registered last, under the PowerShell name "Properties", which is the same word as
			// the inherited collection it is stored in.
			Properties.Add(
				PropertiesName,
				new PSProperty(
					PropertiesName,
					PrimitivesPSPropertyConverter.StringsConverter));
		}

		public ActiveDirectoryRights AccessRights
		{
			get
			{
				return (ActiveDirectoryRights)Properties[AccessRightsName].GetValueAs<ActiveDirectoryRights>();
			}
			set
			{
				Properties[AccessRightsName].Value = value;
			}
		}

		public string[] ExtendedRights
		{
			get
			{
				return Properties[ExtendedRightsName].GetValueAs<string[]>();
			}
			set
			{
				Properties[ExtendedRightsName].Value = value;
			}
		}

		public string[] ChildObjectTypes
		{
			get
			{
				return Properties[ChildObjectTypesName].GetValueAs<string[]>();
			}
			set
			{
				Properties[ChildObjectTypesName].Value = value;
			}
		}

		public string InheritedObjectType
		{
			get
			{
				return Properties[InheritedObjectTypeName].GetValueAs<string>();
			}
			set
			{
				Properties[InheritedObjectTypeName].Value = value;
			}
		}

		/// <summary>
		/// The C# name differs from its PowerShell name "Properties" because that member name
		/// already refers to the property collection used on every line of this class.
		/// </summary>
		public string[] ADProperties
		{
			get
			{
				return Properties[PropertiesName].GetValueAs<string[]>();
			}
			set
			{
				Properties[PropertiesName].Value = value;
			}
		}
	}
}
