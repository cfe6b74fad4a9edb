using System;
using System.Runtime.InteropServices;
using System.Globalization;

using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BusinessRules
{
	/// <summary>
	/// This condition is fulfilled if the selected attribute is equal to, contains, or starts with the specified value.
	/// </summary>
	[Guid("F490FE93-ADA0-4798-9672-89541B5443B6"), DirectorySerializable, ComVisible(true)]
	public class AttributeOperatorValueCondition : AttributeOperatorValueConditionBase
	{
		/// <summary>
		/// Creates a new instance of the AttributeOperatorValueCondition class.
		/// </summary>
		public AttributeOperatorValueCondition()
		{
		}

		/// <summary>
		/// Creates a new instance of the AttributeOperatorValueCondition class.
		/// </summary>
		/// <param name="clientContext">Information about the client.</param>
		/// <param name="pipelined">If the condition should be pipelined indexed for execution in the pipeline.</param>
		public AttributeOperatorValueCondition(ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{
		}

		/// <summary>
		/// Creates a new instance of the AttributeOperatorValueCondition class.
		/// </summary>
		/// <param name="attributeName">The name of the attribute for which the condition is checked.</param>
		/// <param name="comparisonOperator">A comparison operator.</param>
		/// <param name="attributeValue">The value of the attribute for which the condition is checked.</param>
		/// <param name="caseSensitive"><see langword="True" /> if attribute is case sensitive</param>
		/// <param name="clientContext">Information about the client.</param>
		/// <param name="pipelined">If the condition should be pipelined indexed for execution in the pipeline.</param>
		/// <exception cref="System.ArgumentNullException">If <paramref name="attributeName" /> is <b>null</b>.</exception>
		public AttributeOperatorValueCondition(string attributeName, ADM_COMPARISONOPERATOR_ENUM comparisonOperator,
			IADsPropertyValue attributeValue, bool caseSensitive, ClientContext clientContext, bool pipelined)
			: base(attributeName, comparisonOperator, attributeValue, caseSensitive, clientContext, pipelined)
		{
		}

		/// <summary>
		/// Gets what the condition is about.
		/// </summary>
		public override string WhatIsChecked
		{
			get { return ConditionNameTemplates.AttributeOperatorValueConditionWhatIsChecked; }
		}

		/// <summary>
		/// Formats the description of the condition for errors list and log.
		/// </summary>
		/// <param name="objectName">Formatted name of the target object.</param>
		/// <returns>Plain text description.</returns>
		public override string GetDescription(string objectName)
		{
			return GetDescriptionImpl(false);
		}

		/// <summary>
		/// Formats the description of the condition for error list entries.
		/// </summary>
		/// <param name="objectName">Formatted name of the target object.</param>
		/// <returns>An XML document describing the command.</returns>
		public override string GetDescriptionXml(string objectName)
		{
			return GetDescriptionImpl(true);
		}

		/// <summary>
		/// Tests if the specified command matches the condition.
		/// </summary>
		/// <param name="command">Command that should be tested.</param>
		/// <returns><c>true</c> if match, <c>false</c> otherwise.</returns>
		public override bool Test(ICommand command)
		{
			if (command == null)
				throw new ArgumentNullException("command");

			// Unlike AttributeChangedCondition, this condition needs the target object but does
			// not check the action.
			if (command.TargetObject == null)
				throw new ArgumentException(
					String.Format(CultureInfo.CurrentCulture, Strings.ErrorTestConditionTargetObjectIsNullTemplate, GetType().FullName));

			// Values are read through GetPropertyValues so that the base Test applies the
			// operator, the configured value and the case sensitivity.
			object[] attributeValues = GetPropertyValues(command, AttributeName);
			return Test(attributeValues);
		}

		private string GetDescriptionImpl(bool forXml)
		{
			// IsChecked and IsNotChecked take no operand, so their templates leave out the value
			// placeholder and the configured value is formatted but not used.
			bool isUnary = ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY ||
							ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY;

			string propertyName = AttributeName;

			string mojValueFormatted;
			// A missing configured value shows as an empty string in the description and does not
			// throw.
			if (this.Value != null)
			{
				ServiceSchemaPropertySyntaxDetector syntaxDetector =
					new ServiceSchemaPropertySyntaxDetector(ServiceDirectorySchemaProvider.Schema);

				// The schema syntax detector turns the raw value into display text suited to the
				// attribute's syntax.
				mojValueFormatted = PropertyValueFormatter.ConvertValueToString(propertyName,
					AdsPropertyValue.ExtractValue(Value, false), syntaxDetector);
			}
			else
			{
				mojValueFormatted = string.Empty;
			}

			string atrNameFormatted =
				PropertyNameHelper.GetDisplayName(propertyName, ObjectType, ServiceContext.Instance, null);
			// A suffix that depends on the directory type is added to the display name so
			// attributes from different directory types can be told apart.
			atrNameFormatted = PropertyNameSuffixHelper.AddSuffix(propertyName, atrNameFormatted,
				ManagedDomainServices.AllDirectoryTypes);

			XmlEncoder encoder = forXml ? new XmlEncoder() : null;

			// Date attributes get different operator wording, for example for before or after,
			// than other attributes.
			string comparisonOperandFormatted = ComparisonOperatorToString(ComparisonOperator, IsDateProperty());
			// Only the operator text is encoded here; the name and value helpers receive the
			// encoder and do their own escaping.
			string comparisonOperandXmlEncoded = encoder != null ? encoder.XmlElementTextEncode(comparisonOperandFormatted) : comparisonOperandFormatted;

			string resultDescription;

			// An empty display name picks the templates with no name placeholder. Each of those
			// has a valued and a unary variant, giving four templates in all.
			if (String.IsNullOrEmpty(atrNameFormatted))
			{
				if (!isUnary)
					resultDescription = string.Format(CultureInfo.CurrentCulture,
						ConditionNameTemplates.AttributeOperatorValueConditionDescriptionNoAttrNameTemplate,
						comparisonOperandXmlEncoded, FormattedMessageUtils.EnclosePropertyValue(mojValueFormatted, forXml, encoder));
				else
					resultDescription = string.Format(CultureInfo.CurrentCulture,
						ConditionNameTemplates.AttributeOperatorValueConditionDescriptionNoAttrNameNoValueTemplate, comparisonOperandXmlEncoded);
			}
			else
			{
				if (!isUnary)
					resultDescription = string.Format(CultureInfo.CurrentCulture,
						ConditionNameTemplates.AttributeOperatorValueConditionDescriptionTemplate,
						FormattedMessageUtils.EnclosePropertyName(atrNameFormatted, forXml, encoder),
						comparisonOperandXmlEncoded, FormattedMessageUtils.EnclosePropertyValue(mojValueFormatted, forXml, encoder));
				else
					resultDescription = string.Format(CultureInfo.CurrentCulture,
						ConditionNameTemplates.AttributeOperatorValueConditionDescriptionNoValueTemplate,
						FormattedMessageUtils.EnclosePropertyName(atrNameFormatted, forXml, encoder), comparisonOperandXmlEncoded);
			}

			// The encoder is closed before BuildDocument wraps the text. It is not closed if
			// formatting throws.
			if (encoder != null)
				encoder.Close();

			if (!forXml)
				return resultDescription;
			else
				return FormattedMessageXml.BuildDocument(resultDescription);
		}
	}
}
