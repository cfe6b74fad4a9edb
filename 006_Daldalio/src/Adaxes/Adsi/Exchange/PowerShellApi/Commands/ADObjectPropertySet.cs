/*
 * Abstract base that gives every Exchange directory object seven common identity fields as
 * PowerShell properties. The constructor registers them before any subclass constructor body runs,
 * so subclasses only add their own fields on top. Name and DisplayName have public setters. Guid,
 * DistinguishedName, Identity and ExchangeObjectId can be set only by subclasses.
 * ExternalDirectoryObjectId has no setter at all, so it changes only through the Properties
 * collection.
 */
using System;

using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	internal abstract class ADObjectPropertySet : PSPropertySet
	{
#region Field names

		/// <summary>
		/// Internal rather than private, so other classes in the assembly can refer to the
		/// DisplayName entry by this key.
		/// </summary>
		internal const string DisplayNameFieldName = "DisplayName";
		private const string GuidFieldName = "Guid";
		private const string NameFieldName = "Name";
		private const string DistinguishedNameFieldName = "DistinguishedName";
		private const string IdentityName = "Identity";
		private const string ExchangeObjectIdName = "ExchangeObjectId";
		private const string ExternalDirectoryObjectIdFieldName = "ExternalDirectoryObjectId";

#endregion Field names

		/// <summary>
		/// Protected and static so that every subclass shares one converter instance for this enum.
		/// The second constructor argument is passed to EnumPSPropertyConverter as it stands.
		/// </summary>
		protected static readonly EnumPSPropertyConverter RecipientTypeConverter =
			new EnumPSPropertyConverter(typeof(RecipientType), 0);

		/// <summary>
		/// Same pattern as RecipientTypeConverter, but for PSRecipientTypeDetails and with 1000 as
		/// the second argument.
		/// </summary>
		protected static readonly EnumPSPropertyConverter RecipientTypeDetailsConverter =
			new EnumPSPropertyConverter(
				typeof(PSRecipientTypeDetails),
				1000);

		protected ADObjectPropertySet()
		{
			// Guid and ExchangeObjectId are registered without a converter, while the string
			// fields use StringPSPropertyConverter.
			Properties.Add(GuidFieldName, new PSProperty(GuidFieldName));
			Properties.Add(NameFieldName, new PSProperty(NameFieldName, StringPSPropertyConverter.Instance));
			Properties.Add(
				DistinguishedNameFieldName,
				new PSProperty(DistinguishedNameFieldName, StringPSPropertyConverter.Instance));
			Properties.Add(
				IdentityName,
				new PSProperty(IdentityName, StringPSPropertyConverter.Instance));
			Properties.Add(ExchangeObjectIdName, new PSProperty(ExchangeObjectIdName));
			Properties.Add(
				ExternalDirectoryObjectIdFieldName,
				new PSProperty(ExternalDirectoryObjectIdFieldName, StringPSPropertyConverter.Instance));

			Properties.Add(
				DisplayNameFieldName,
				new PSProperty(DisplayNameFieldName, StringPSPropertyConverter.Instance));
		}

		public Guid Guid
		{
			get
			{
				return Properties[GuidFieldName].GetValueAs<Guid>();
			}
			protected set
			{
				Properties[GuidFieldName].Value = value;
			}
		}

		public string Name
		{
			get
			{
				return Properties[NameFieldName].GetValueAs<string>();
			}
			set
			{
				Properties[NameFieldName].Value = value;
			}
		}

		public string DistinguishedName
		{
			get
			{
				return Properties[DistinguishedNameFieldName].GetValueAs<string>();
			}
			protected set
			{
				Properties[DistinguishedNameFieldName].Value = value;
			}
		}

		public string Identity
		{
			get
			{
				return Properties[IdentityName].GetValueAs<string>();
			}
			protected set
			{
				Properties[IdentityName].Value = value;
			}
		}

		/// <summary>
		/// Typed as Guid? so that callers can test HasValue before using it.
		/// </summary>
		public Guid? ExchangeObjectId
		{
			get
			{
				return Properties[ExchangeObjectIdName].GetValueAs<Guid?>();
			}
			protected set
			{
				Properties[ExchangeObjectIdName].Value = value;
			}
		}

		/// <summary>
		/// Read-only here. Its value arrives only through the Properties entry.
		/// </summary>
		public string ExternalDirectoryObjectId
		{
			get
			{
				return Properties[ExternalDirectoryObjectIdFieldName].GetValueAs<string>();
			}
		}

		public string DisplayName
		{
			get
			{
				return Properties[DisplayNameFieldName].GetValueAs<string>();
			}
			set
			{
				Properties[DisplayNameFieldName].Value = value;
			}
		}
	}
}
