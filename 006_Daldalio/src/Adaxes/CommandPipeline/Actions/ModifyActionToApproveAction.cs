using System;
using System.Collections.Generic;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.ApprovalRequests;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Globalization;
using Daldalio.Adaxes.Directory.Serialization;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{

	/// <summary>
	/// Implements <see cref="ActionBase"/> using <see cref="IModifyActionToApprove"/> interface.
	/// </summary>
	public class ModifyActionToApproveAction : ActionBase
	{
		/// <summary>
		/// Version string for this action's serialized form, returned by CurrentVersion.
		/// </summary>
		private const string currentVersion = "1.0";

		private const string xsdType = "ModifyActionToApproveAction";

		private const string tagModifications = "modifications";

		private static readonly XmlQualifiedName xsdTypeQualifiedName =
			new XmlQualifiedName(xsdType, XmlSerializationHelper.AdaxesNamespace);

		/// <summary>
		/// Pending property changes to apply to the approval request; null and an empty list both
		/// make execution a no-op.
		/// </summary>
		IAdmPropertyList modifications;

		/// <summary>
		/// Initializes a new instance of the <see cref="ModifyActionToApproveAction"/> class.
		/// </summary>
		public ModifyActionToApproveAction()
		{ }

		/// <summary>
		/// Gets or sets the modifications which the target object has.
		/// </summary>
		/// <remarks>
		/// <para>Can be <b>null</b>.</para>
		/// </remarks>
		public IAdmPropertyList Modifications
		{
			get { return this.modifications; }
			set { this.modifications = value; }
		}

		/// <summary>
		/// Serializes the object to an XML string.
		/// </summary>
		/// <param name="writer">
		/// The stream to which the object is serialized. Cannot be <b>null</b>.
		/// </param>
		/// <exception cref="ArgumentNullException">The <paramref name="writer"/> is <b>null</b>.</exception>
		/// <remarks>
		/// <para>
		/// You should override the <see cref="ReadXmlSubElement"/> and <see cref="ReadXmlAttributes"/>
		/// methods to implement the logic to read the state information. Do not implement the logic in
		/// this method.
		/// </para>
		/// </remarks>
		public override void WriteXml(XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			// write the ActionBase members
			base.WriteXml(writer);

			#region write our members

			// The modifications element is written only when the list exists, so on reading, a
			// missing element leaves Modifications null.
			if (this.modifications != null)
			{
				writer.WriteStartElement(tagModifications, XmlSerializationHelper.AdaxesNamespace);
				((IXmlSerializable)this.Modifications).WriteXml(writer);
				writer.WriteEndElement();
			}

			#endregion
		}

		/// <summary>
		/// Gets schema XML for the type.
		/// </summary>
		/// <param name="schemas">The XML schema set.</param>
		/// <exception cref="ArgumentNullException"><paramref name="schemas" /> is <c>null</c>.</exception>
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if (schemas == null)
				throw new ArgumentNullException("schemas");

			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
			return xsdTypeQualifiedName;
		}

		/// <summary>
		/// Reads a sub element of the action from the XML stream.
		/// </summary>
		/// <param name="reader">The source of the data.</param>
		/// <param name="state">The optional state object.</param>
		/// <returns><b>True</b> if the sub element was read; otherwise, <b>false</b>.</returns>
		protected override bool ReadXmlSubElement(XmlReader reader, object state)
		{
			// Base-class elements are tried first; only an element the base does not consume is
			// checked for the modifications tag.
			if (base.ReadXmlSubElement(reader, state))
				return true;

			if (reader.IsStartElement(tagModifications, XmlSerializationHelper.AdaxesNamespace))
			{
				// Each modifications element replaces any earlier list rather than merging into
				// it.
				this.Modifications = new AdmPropertyList();
				((IXmlSerializable)this.Modifications).ReadXml(reader);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Gets the current version of the action.
		/// </summary>
		protected override string CurrentVersion
		{
			get { return currentVersion; }
		}

		/// <summary>
		/// Checks if an operation of the supplied type can be applied with the action object
		/// to the target object.
		/// </summary>
		/// <param name="targetObjectArg"> The target object. </param>
		/// <param name="typeArg"> The operation type to be checked. </param>
		/// <returns>
		/// <b>True</b> if the operation type is "modify action to approve"; otherwise, <b>false</b>.
		/// </returns>
		public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
		{
			// The target object is ignored; only the operation name decides, compared without
			// regard to case.
			return StringComparer.OrdinalIgnoreCase.Equals("modify action to approve", typeArg);
		}

		/// <summary>
		/// Builds a list of operation types which can be applied with the action object to
		/// <paramref name="targetObject"/>.
		/// </summary>
		/// <param name="targetObject"> The target object. </param>
		/// <param name="operationTypes">
		/// The list to which the types of operation should be added. Cannot be <b>null</b>.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="operationTypes"/> is <b>null</b>.
		/// </exception>
		protected override void BuildOperationTypes(
			IAdmTop targetObject,
			IList<string> operationTypes)
		{
			ExceptionHelper.ThrowIfNull(operationTypes, "operationTypes");

			operationTypes.Add("modify action to approve");
		}

		/// <summary>
		/// Builds the display data for modify object approve operation.
		/// </summary>
		/// <param name="context">The context.</param>
		protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
		{
			ExceptionHelper.ThrowIfNull(context, "context");

			IAdmApprovalRequest request = context.TargetObject as IAdmApprovalRequest;
			string details = BuildModificationDescription(context);
			OperationNameFormatter operationNameFormatter = context.Formatter;
			// When the target is not an approval request, or it has no description, the
			// placeholder text stands in for the object name.
			string target = request?.DescriptionOfOperationToApprove ?? Adaxes.Resources.Strings.NotAvailable;

			var operationNameTarget = operationNameFormatter.EncloseObjectName(target);
			
			var displayName = string.Format(CultureInfo.CurrentCulture,
				ActionNameTemplates.ModifyOperationToApproveSpecificTemplate,
				details,
				operationNameTarget);

			context.ResultBuilder.SetPrimaryItem(displayName);
		}
	
		/// <summary>
		/// Gets the <see cref="XmlQualifiedName"/> value of type name of XML.
		/// </summary>
		/// <value>
		///		The <see cref="XmlQualifiedName"/> value of type name of XML.
		/// </value>
		protected override XmlQualifiedName XsdTypeQualifiedName
		{
			get { return xsdTypeQualifiedName; }
		}

		/// <summary>
		/// Executes the action on the target object.
		/// </summary>
		/// <param name="targetObject">
		/// The target object on which to execute the action. Cannot be <b>null</b>.
		/// </param>
		/// <returns>
		/// Always <b>null</b>.
		/// </returns>
		/// <exception cref="ArgumentNullException">The <paramref name="targetObject"/> is <b>null</b>.</exception>
		/// <exception cref="InvalidCastException">The <paramref name="targetObject"/> does not
		/// support an interface necessary for executing the action.</exception>
		protected override object ExecuteAction(IAdmTop targetObject)
		{
			if (targetObject == null)
				throw new ArgumentNullException("targetObject");

			// Target checks run before the interface test, so a target failing them throws from
			// CheckTargetObject rather than raising InvalidCastException.
			CheckTargetObject(targetObject, true);

			// check support
			var action = targetObject as IModifyActionToApprove;
			if (action == null)
				throw new InvalidCastException(
					string.Format(CultureInfo.CurrentCulture,
					Adaxes.Resources.Strings.ErrorObjectNotImplementInterfaceTemplate,
					typeof(IModifyActionToApprove).FullName));

			// An absent or empty list skips the call, so the request is left untouched and the
			// return value is still null.
			if (modifications == null || modifications.PropertyCount == 0)
				return null;

			action.ModifyAction(modifications);
			return null;
		}

		private string BuildModificationDescription(BuildDisplayDataContext context)
		{
			// The object type drives property display names; it is read from the request itself,
			// not from the object the request will change.
			string objectType = AdsiHelper.GetAttributeValue<string>(
				context.TargetObject,
				"adm-TargetObjectType",
				null,
				false);

			StringBuilder sb = new StringBuilder();

			// The null check is part of the loop condition, so a null list yields no entries and
			// the placeholder text is returned.
			for (int i = 0; this.modifications != null && i < this.modifications.PropertyCount; i++)
			{
				if (sb.Length > 0)
					sb.Append(", ");

				IADsPropertyEntry propertyEntry = (IADsPropertyEntry)this.modifications.Item(i);

				var displayName = context.Formatter.EnclosePropertyName(
					PropertyNameHelper.GetDisplayName(
							propertyEntry.Name,
							objectType,
							ServiceContext.Instance,
							null
						)

					);
				
				// A clear entry has no values to show, so it is rendered as "clear property" text
				// only.
				if (propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
				{					

					sb.AppendFormat(
						CultureInfo.CurrentCulture,
						ActionNameTemplates.ClearPropertyPresentSpecific,
						displayName
						);
				}
				else
				{
					var values = AdsPropertyEntry.ExtractRawValues<object>(propertyEntry, false);


					// userAccountControl is rendered as per-flag changes when a mask is available;
					// otherwise it falls through to the plain value text below.
					if (string.Equals(propertyEntry.Name, "userAccountControl", StringComparison.OrdinalIgnoreCase))
					{
						int? userAccountControlMask = null;
						try
						{
							// A COMException from the mask lookup is swallowed, which leaves the
							// mask null and sends the property down the generic path.
							userAccountControlMask = Modifications.GetPropertyItemMask("userAccountControl");
						}
						catch (COMException) 
						{ 
						}
						// Flag formatting needs exactly one integer value; a multi-value or
						// non-int entry is shown generically.
						if (values.Length == 1)
						{
							int uac;
							if (values[0] is int)
							{
								uac = (int)values[0];
								if (userAccountControlMask != null)
								{
									var formatter = AccountOptionsValueFormatter.Create(AccountOptionsValueFormatMode.ModifyObject, context);
									// The value supplies the flag states and the mask picks which
									// flags change, so only masked flags appear as items.
									var items = formatter.CreateItems(
											new UserAccountControlFlags((ADS_USER_FLAG_ENUM)uac),
											new UserAccountControlFlags((ADS_USER_FLAG_ENUM)userAccountControlMask.Value),
											CapitalizeMode.LowerCase);
									for (int itemIndex = 0; itemIndex < items.Count; itemIndex++)
									{
										var operationItemDto = items[itemIndex];
										sb.Append(operationItemDto.Xml);
										if (itemIndex < items.Count - 1)
										{
											sb.Append(", ");
										}
									}

									// Skips the generic "set property" text, because the flag
									// items have already been appended.
									continue;
								}
							}
						}
					}

					var propertySyntaxDetector = new ServiceSchemaPropertySyntaxDetector(ServiceDirectorySchemaProvider.Schema);

					sb.AppendFormat(CultureInfo.CurrentCulture, ActionNameTemplates.SetPropertyPresentSpecific, 
						displayName,
						context.DisplayDataHelper.GetDisplayPropertyValues(
							propertyEntry.Name,
							propertySyntaxDetector,
							values,
							ObjectDisplayNameOptions.None));
				}
			}

			// An empty builder means nothing was listed, so the placeholder text is returned
			// instead of an empty string.
			if (sb.Length > 0)
				return sb.ToString();

			return Adaxes.Resources.Strings.NotAvailable;
		}
	}

}
