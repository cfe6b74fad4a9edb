/*
 * Maps the mAPIRecipient property, stored as a nullable boolean, to a three-way MAPI rich text
 * choice: null is default settings, true is always, false is never. No default value is kept, and
 * value references pass through unresolved.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
	using System;
	using System.Collections.Generic;
	
	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Utils.ValueReferences;

	using I = Daldalio.Adaxes.Interop.Adsi.Exchange;

	/// <summary>
	/// A parameter that's used to hide/show "MAPI recipient" column in the Exchange information pane.
	/// Value reflects the choise between Always/Never/DefaultSettings when the recipient is modified
	/// using MAPI.
	/// </summary>
	[Serializable]
	internal class UseMapiRichTextFormatParameter : SingleValueExchangeParameter
	{
		public UseMapiRichTextFormatParameter()
			: base("mAPIRecipient")
		{
		}

		protected override string SerializeDefaultValue(object defaultValueToSerialize)
		{
			// Both default hooks return null, so any default value is dropped on save and reads
			// back as null.
			return null;
		}

		protected override object DeserializeDefaultValue(string serializedDefaultValue)
		{
			return null;
		}

		protected override object ResolveValueReferences(
			object valueToResolve,
			ResolveValueReferenceContext context,
			string parameterDisplayNameArg,
			List<string> warnings)
		{
			return valueToResolve;
		}

		/// <summary>
		/// Gets or sets the MAPI RichText format flags.
		/// </summary>
		public I.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM Value
		{
			get
			{
				var value = this.GetValue();
				// A missing value reads as default settings. A stored value that is not a boolean
				// throws InvalidCastException at the cast below.
				if (value == null)
				{
					return I.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_USEDEFAULTSETTINGS;
				}
				if ((bool)value)
				{
					return I.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ALWAYS;
				}
				else
				{
					return I.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_NEVER;
				}
			}
			set
			{
				// Nullable so that the default-settings choice clears the stored value by passing
				// null to SetValue.
				bool? newValue;
				switch (value)
				{
					case I.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_NEVER:
						newValue = false;
						break;
					case I.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ALWAYS:
						newValue = true;
						break;
					case I.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_USEDEFAULTSETTINGS:
						newValue = null;
						break;
					// Any other value, such as an arbitrary integer cast to the enum, is rejected
					// before anything is stored.
					default:
						throw new ArgumentOutOfRangeException("value");
				}
				this.SetValue(newValue);
			}
		}
	}
}
