using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData
{
	/// <summary>
	/// Describes formatter object interface for set properties actions.
	/// </summary>
	abstract class SetPropertiesActionFormatter
	{
		#region Static fields

		/// <summary>
		/// The set properties action formatter that handles <see cref="SetPropertiesActionMemberFormatter"/>.
		/// It is also a part of the list value of <see cref="CustomFormatters"/>.
		/// </summary>
		public static SetPropertiesActionFormatter AddRemoveMember = new SetPropertiesActionMemberFormatter();

		/// <summary>
		/// The default set properties action formatter that will be used if no the specialized formatters can format the action.
		/// </summary>
		public static SetPropertiesActionFormatter DefaultFormatter = new SetPropertiesActionDefaultFormatter();

		/// <summary>
		/// List of formatters that were designed for formatting of specific actions.
		/// </summary>
		public static SetPropertiesActionFormatter[] CustomFormatters =
		{
			new SetPropertiesActionRenameFormatter(),
			AddRemoveMember,
			new SetPropertiesActionResetPasswordFormatter(),
			new SetPropertiesActionApprovalStateFormatter(),
			new SetPropertiesActionUnregisterDomainFormatter(),
			new SetPropertiesActionModifyM365AccountFormatter(),
			new SetPropertiesActionUnlockAccountFormatter(),
			new SetPropertiesActionEnableAccountFormatter(),
			new SetPropertiesActionAccountOptionsModificationsFormatter()
		};

		#endregion

		#region Abstract methods

		/// <summary>
		/// Checks whether the formatter can format the given action.
		/// </summary>
		/// <param name="action">The action to check.</param>
		/// <param name="obj">The CompoundADsObject corresponding to the target object of the action.</param>
		/// <returns>
		/// True if the formatter can format the action, False otherwise.
		/// </returns>
		public abstract bool CanFormat(SetPropertiesAction action, IAdmObject obj);

		/// <summary>
		/// Formats operation display data for the specified set properties action.
		/// </summary>
		/// <param name="action">The action to format operation display data for.</param>
		/// <param name="context">The object that should be used for building display data of the action.</param>
		public abstract void BuildDisplayData(SetPropertiesAction action, BuildDisplayDataContext context);

		/// <summary>
		/// Identifies whether operation name of the action contains details about itself.
		/// </summary>
		/// <returns>
		/// True, if operation name contains additional data about the action;
		/// False, otherwise.
		/// </returns>
		public abstract bool CanOperationNameContainAdditionalData();

		#endregion

		#region Protected methods

		/// <summary>
		/// Create operation item within a specified property modification.
		/// </summary>
		/// <param name="xml">The message.</param>
		/// <param name="propertyName">Modified property name.</param>
		/// <param name="value">Property target value.</param>
		/// <param name="context">The object that should be used for building display data of the action.</param>
		/// <returns>Operation item.</returns>
		protected static OperationItemDto CreateItem(string xml, string propertyName, Object value, BuildDisplayDataContext context)
		{
			// Xml is always set; Data is filled in only when the context asks for item data.
			var item = new OperationItemDto
			{
				Xml = xml
			};

			if (context.ItemDataShouldBeAdded)
			{
				IPropertySyntaxDetector detector = GetSyntaxDetector(propertyName);
				item.Data = new OperationItemDataDto
				{
					Property = propertyName,
					Value = context.DisplayDataHelper.ConvertValuesToDto(propertyName, detector, new []{ value })
				};
			}

			return item;
		}

		/// <summary>
		/// Create operation item within a specified flag property modification.
		/// </summary>
		/// <param name="xml">The message.</param>
		/// <param name="propertyName">Modified property name.</param>
		/// <param name="value">Flag value.</param>
		/// <param name="mask">Changed flags mask.</param>
		/// <param name="context">The object that should be used for building display data of the action.</param>
		/// <returns>Operation item.</returns>
		protected static OperationItemDto CreateItem(string xml, string propertyName, bool value, int mask, BuildDisplayDataContext context)
		{
			var item = new OperationItemDto
			{
				Xml = xml
			};

			if (context.ItemDataShouldBeAdded)
			{
				IPropertySyntaxDetector detector = GetSyntaxDetector(propertyName);
				// The flag value becomes either the whole mask or zero, and Mask records which
				// bits that value covers.
				item.Data = new OperationItemDataDto
				{
					Property = propertyName,
					Value = context.DisplayDataHelper.ConvertValuesToDto(propertyName, detector, new object[] { value ? mask : 0 }),
					Mask = mask
				};
			}

			return item;
		}

		/// <summary>
		/// Builds item data only, with no Xml text, for callers that lay out the message
		/// themselves.
		/// </summary>
		protected static OperationItemDataDto CreateItemDataDefault(string propertyName, object[] values, BuildDisplayDataContext context)
		{
			IPropertySyntaxDetector detector = GetSyntaxDetector(propertyName);
			return new OperationItemDataDto
			{
				Property = propertyName,
				Value = context.DisplayDataHelper.ConvertValuesToDto(propertyName, detector, values)
			};
		}

		/// <summary>
		/// Returns property syntax detector instance for specified property.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <returns>Property syntax detector instance.</returns>
		protected static IPropertySyntaxDetector GetSyntaxDetector(string propertyName)
		{
			// Adaxes parameters are not in the directory schema, so they need their own syntax
			// detector.
			if (AdaxesParameterAttributeOptions.IsAdaxesParameter(propertyName))
			{ // Adaxes Parameter.
				return new AdaxesParameterSyntaxDetector();
			}

			// Attempt to retrieve syntax from the schema.
			return new ServiceSchemaPropertySyntaxDetector(
				Directory.Schema.ServiceDirectorySchemaProvider.Schema);
		}

		/// <summary>
		/// Ensure, that the entry contains valid DNs where expected.
		/// </summary>
		/// <param name="entry">Entry to validate.</param>
		/// <returns>Validated entry instance.</returns>
		protected static IADsPropertyEntry EnsureEntryValuesAreDNs(IADsPropertyEntry entry)
		{
			// An entry with no values is returned as it is and is never rebuilt.
			object[] rawValues = AdsPropertyEntry.ExtractRawValues<object>(entry);
			if (rawValues.Length == 0)
			{
				return entry;
			}

			var validatedValues = new List<object>(rawValues.Length);
			foreach (object value in rawValues)
			{
				var stringValue = value as String;

				// 1. Value is not a string - this is not a DN for sure. 
				// 2. If it is a string, verify it is a valid DN representation.
				DN dn;
				try
				{
					// A null DN covers both non-string values and strings that do not parse as a
					// DN.
					dn = stringValue != null ? new DN(stringValue) : null;
				}
				catch (InvalidDNException)
				{
					dn = null;
				}

				if (dn == null && stringValue != null)
				{
					// If still NULL, but we have string - try to fix it.
					// Value may be a RelativeDN, like 'CN=User', not 'CN=User,DC=Contoso,DC=local';
					// Try to handle these cases, to avoid errors processing modification (when member RelativeDN is changed to DN)
					// while parsing modification xml display data.
					IAdmObject resolved = null;
					try
					{
						// A string that is not a full DN, such as a relative DN, is bound to find
						// the object and swapped for its full DN; any failure keeps the original
						// value.
						resolved = AdmObjectBinder.BindToObject(new AdsPath("Adaxes", null, stringValue));
					}
					catch (Exception)
					{
						// Not in the scope of this method. Treat it as-is.
					}

					if (resolved != null)
					{
						validatedValues.Add(resolved.ObjectInfo.DN.ToString());
						continue;
					}
				}

				// All certain checks are already done - we cannot fix the situation.
				validatedValues.Add(value);
			}

			// A new entry is always built with the same name, type and control code, leaving the
			// input entry unchanged.
			return new AdsPropertyEntry(entry.Name, entry.ADsType, entry.ControlCode, validatedValues.ToArray());
		}

		#endregion

		#region Private methods

		private static SetPropertiesActionFormatter[] GetCustomFormatters()
		{
			return new SetPropertiesActionFormatter[]
			{
				new SetPropertiesActionRenameFormatter(),
				new SetPropertiesActionMemberFormatter(),
				new SetPropertiesActionResetPasswordFormatter(),
				new SetPropertiesActionApprovalStateFormatter(),
				new SetPropertiesActionUnregisterDomainFormatter(),
				new SetPropertiesActionModifyM365AccountFormatter(),
			};
		}

		#endregion
	}
}
