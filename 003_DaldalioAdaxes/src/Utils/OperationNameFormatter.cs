using System;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Base class for contexts used to format an operation name distinguishing 
	/// different parts of an operation name like action, object name,
	/// operators, etc.
	/// </summary>
	public abstract class OperationNameFormatter : IDisposable
	{
		/// <summary>
		/// Creates an instance of OperationNameFormatter-derived object.
		/// </summary>
		/// <param name="formatForXml">
		/// <c>true</c> for a context format an operation name distinguishing 
		/// different parts of an operation name; otherwise, <c>false</c>.
		/// </param>
		/// <returns>An instance of OperationNameFormatter-derived object.</returns>
		public static OperationNameFormatter Create(bool formatForXml)
		{
			if (formatForXml)
			{
				return new XmlOperationNameFormatter();
			}
			else
			{
				return new PlainStringOperationNameFormatter();
			}
		}

		/// <summary>
		/// Wraps a given object name that is before conversion to XML.
		/// </summary>
		/// <param name="objectNameArg">The object name to be wrapped.</param>
		/// <returns>The wrapped object name.</returns>
		public abstract string EncloseObjectName(string objectNameArg);

		/// <summary>
		/// Wraps a given object type that is before conversion to XML.
		/// </summary>
		/// <param name="objectTypeArg">The object type to be wrapped.</param>
		/// <returns>The wrapped object type.</returns>
		public string EncloseObjectType(string objectTypeArg)
		{
			return EncloseObjectType(objectTypeArg, null);
		}		

		/// <summary>
		/// Wraps a given object type that is before conversion to XML.
		/// </summary>
		/// <param name="objectTypeArg">The object type to be wrapped.</param>
		/// <param name="warning">Warning message for object type that cannot be used in
		/// Active Directory, <c>null</c> in other cases.</param>
		/// <returns>The wrapped object type with warning.</returns>
		public abstract string EncloseObjectType(string objectTypeArg, string warning);

		/// <summary>
		/// Wraps a given propety name that is before conversion to XML.
		/// </summary>
		/// <param name="propertyNameArg">The property name to be wrapped.</param>
		/// <returns>The wrapped property name.</returns>
		public string EnclosePropertyName(string propertyNameArg)
		{
			return EnclosePropertyName(propertyNameArg, null);
		}		

		/// <summary>
		/// Wraps a given parameter name that is before conversion to XML.
		/// </summary>
		/// <param name="parameterNameArg">The parameter name to be wrapped.</param>
		/// <returns>The wrapped parameter name.</returns>
		public abstract string EncloseParameterName(string parameterNameArg);

		/// <summary>
		/// Wraps a given property name that is before conversion to XML.
		/// </summary>
		/// <param name="propertyNameArg">The property name to be wrapped.</param>
		/// <param name="warning">Warning message for property name that cannot be used in
		/// Active Directory, <c>null</c> in other cases.</param>
		/// <returns>The wrapped property name with warning message.</returns>
		public abstract string EnclosePropertyName(string propertyNameArg, string warning);

		/// <summary>
		/// Wraps a given property value that is before conversion to XML.
		/// </summary>
		/// <param name="propertyValueArg">The property value to be wrapped.</param>
		/// <returns>The value of the property wrapped with the given or empty tags.</returns>
		public string EnclosePropertyValue(string propertyValueArg)
		{
			return EnclosePropertyValue(propertyValueArg, null);
		}		

		/// <summary>
		/// Wraps a given property value that is before conversion to XML.
		/// </summary>
		/// <param name="propertyValueArg">The property value to be wrapped.</param>
		/// <param name="warning">Warning message for the property value, <c>null</c> in other cases.</param>
		/// <returns>The wrapped property value.</returns>
		public abstract string EnclosePropertyValue(string propertyValueArg, string warning);

		/// <summary>
		/// Wraps a given relation expression that is before conversion to XML.
		/// </summary>
		/// <param name="relation">The relation expression to be wrapped.</param>
		/// <param name="warning">Warning message for the relation, <c>null</c> in other cases.</param>
		/// <returns>The wrapped relation expression.</returns>
		public abstract string EncloseRelation(string relation, string warning);

		/// <summary>
		/// Wraps a given relation expression that is before conversion to XML.
		/// </summary>
		/// <param name="relation">The relation expression to be wrapped.</param>
		/// <returns>The wrapped relation expression.</returns>
		public string EncloseRelation(string relation)
		{
			return EncloseRelation(relation, null);
		}
		
		/// <summary>
		/// Wraps a given logical operator that is before conversion to XML. Logical 
		/// operator is an operator which from LogicalOperator enumeration.
		/// </summary>
		/// <param name="operatorName">The logical operator to be wrapped.</param>
		/// <returns>The wrapped operator.</returns>
		public abstract string EncloseLogicalOperator(string operatorName);

		/// <summary>
		/// Wraps a given value operator that is before conversion to XML. Value 
		/// operator is an operator which from ValueOperator enumeration.
		/// </summary>
		/// <param name="operatorName">The value oprator to be wrapped.</param>
		/// <returns>The wrapped operator.</returns>
		public abstract string EncloseValueOperator(string operatorName);

		/// <summary>
		/// Returns a given separator that is before conversion to XML.
		/// </summary>
		/// <returns>The separator.</returns>
		public abstract string GetSeparator();

		/// <summary>
		/// Appends necessary open and close tags in the beginning of the 
		/// XML string and at the end of the string.
		/// </summary>
		/// <param name="operationName">Operation name.</param>
		/// <returns>Operation name with open and close tags.</returns>
		public abstract string EncloseOperationName(string operationName);

		/// <summary>
		/// Appends the open and close tags between additionalData.
		/// </summary>
		/// <param name="additionalData">Parameters name and value.</param>
		/// <returns>Parameters name with open and close tags.</returns>
		public abstract string EncloseAdditionalData(string additionalData);

		/// <summary>
		/// Appends the open and close tags between given additional
		/// data group title and its data.
		/// </summary>
		/// <param name="groupTitle">A title of the additional data group.</param>
		/// <param name="groupData">An additional data group data.</param>
		/// <returns>An additional data group.</returns>
		public abstract string EncloseAdditionalDataGroup(string groupTitle, string groupData);

		/// <summary>
		/// Gets an object name formatting options value used for formatting 
		/// an object name.
		/// </summary>
		/// <param name="hasShortName"><c>true</c>, if a given object 
		/// has short name; otherwise, <c>false</c>.</param>
		/// <returns>An ObjectNameFormattingOptions value.</returns>
		public abstract ObjectNameFormattingOptions GetObjectNameFormattingOptions(bool hasShortName);

		/// <summary>
		/// Replaces restricted characters in string during XML encoding.
		/// </summary>
		/// <param name="text">The text to proceed.</param>
		/// <returns>A modified string.</returns>
		public abstract string EscapeString(string text);

		/// <summary>
		/// Wraps all characters with symbol entities which restriced by XML specifications.
		/// </summary>
		/// <param name="text">An encoded text.</param>
		/// <returns>The encoded text.</returns>
		public abstract string EncodeText(string text);

		#region IDisposable members

		/// <summary>
		/// Releases all unmanaged resources used by the OperationNameFormatter object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposes all unmanaged resources of the current OperationNameFormatter.
		/// </summary>
		/// <param name="disposing"><c>true</c> if called from IDisposable.Dispose();
		/// <c>false</c> when called from a destructor.</param>
		protected virtual void Dispose(bool disposing)
		{
		}

		#endregion

		#region Nested PlainStringOperationNameFormatter class

		private class PlainStringOperationNameFormatter : OperationNameFormatter
		{
			#region Ctor

			public PlainStringOperationNameFormatter()
			{
			}

			#endregion

			#region Public methods

			public override string EncloseObjectName(string objectNameArg)
			{
				return FormattedMessageUtils.EncloseObjectName(objectNameArg, false);
			}

			public override string EncloseObjectType(string objectTypeArg, string warning)
			{
				// The warning argument is ignored in plain-text output; the same holds for the
				// other plain overrides.
				return FormattedMessageUtils.EncloseObjectType(objectTypeArg, false);
			}

			public override string EnclosePropertyName(string propertyNameArg, string warning)
			{
				// Property names are returned unchanged in plain text; parameter names go through
				// EnclosePropertyName instead.
				return propertyNameArg;
			}

			public override string EncloseParameterName(string parameterNameArg)
			{
				return FormattedMessageUtils.EnclosePropertyName(parameterNameArg, false);
			}

			public override string EnclosePropertyValue(string propertyValueArg, string warning)
			{
				return FormattedMessageUtils.EnclosePropertyValue(propertyValueArg, false);
			}

			public override string EncloseRelation(string relation, string warning)
			{
				return FormattedMessageUtils.EncloseRelation(relation, false);
			}

			public override string EncloseLogicalOperator(string operatorName)
			{
				return operatorName;
			}

			public override string EncloseValueOperator(string operatorName)
			{
				return operatorName;
			}

			public override string GetSeparator()
			{
				return ", ";
			}

			public override string EncloseOperationName(string operationName)
			{
				return operationName;
			}

			public override string EncloseAdditionalData(string additionalData)
			{
				return FormattedMessageUtils.EncloseAdditionalData(additionalData, false);
			}

			public override string EncloseAdditionalDataGroup(string groupTitle, string groupData)
			{
				return FormattedMessageUtils.EncloseAdditionalDataGroup(groupTitle, groupData, false, null);
			}

			public override ObjectNameFormattingOptions GetObjectNameFormattingOptions(bool hasShortName)
			{
				// Short names are enclosed as they are; names without one also get their parent
				// path, so they can be told apart.
				ObjectNameFormattingOptions options = ObjectNameFormattingOptions.SurroundWithEnclosingSymbols;
				if (!hasShortName)
				{
					options |= ObjectNameFormattingOptions.IncludeParentPath;
				}
				return options;
			}

			public override string EscapeString(string text)
			{
				return text;
			}

			public override string EncodeText(string text)
			{
				return text;
			}

			#endregion
		}

		#endregion

		#region Nested XmlOperationNameFormatter class

		private class XmlOperationNameFormatter : OperationNameFormatter
		{
			#region Ctor

			public XmlOperationNameFormatter()
			{
			}

			#endregion

			#region Public methods

			public override string EncloseObjectName(string objectNameArg)
			{
				return FormattedMessageUtils.EncloseObjectName(objectNameArg, true, xmlEncoder);
			}

			public override string EncloseObjectType(string objectTypeArg, string warning)
			{
				string openTag;
				if (String.IsNullOrEmpty(warning))
				{
					openTag = "<objectType>";
				}
				else
				{
					// When a warning is given, it becomes part of the opening tag in place of the
					// bare element.
					openTag = FormattedMessageXml.BuildOpenTagWithWarning(
						"objectType", warning, xmlEncoder);
				}
				// The text is XML-encoded here, so callers must pass raw, unescaped text.
				return openTag + FormattedMessageUtils.XmlEncode(objectTypeArg, xmlEncoder) +
					"</objectType>";
			}

			public override string EnclosePropertyName(string propertyNameArg, string warning)
			{
				string openTag;
				if (String.IsNullOrEmpty(warning))
				{
					openTag = "<propertyName>"; 
				}
				else
				{
					openTag = FormattedMessageXml.BuildOpenTagWithWarning(
						"propertyName", warning, xmlEncoder);
				}
				return openTag + FormattedMessageUtils.XmlEncode(propertyNameArg, xmlEncoder) +
					"</propertyName>";
			}

			public override string EncloseParameterName(string parameterNameArg)
			{
				return FormattedMessageUtils.EnclosePropertyName(parameterNameArg, true, xmlEncoder);
			}

			public override string EnclosePropertyValue(string propertyValueArg, string warning)
			{
				string openTag;
				if (String.IsNullOrEmpty(warning))
				{
					openTag = "<propertyValue>"; 
				}
				else
				{
					openTag = FormattedMessageXml.BuildOpenTagWithWarning(
						"propertyValue", warning, xmlEncoder);
				}
				return openTag + FormattedMessageUtils.XmlEncode(propertyValueArg, xmlEncoder) +
					"</propertyValue>";
			}

			public override string EncloseRelation(string relation, string warning)
			{
				string openTag;
				if (String.IsNullOrEmpty(warning))
				{
					openTag = "<relation>"; 
				}
				else
				{
					openTag = FormattedMessageXml.BuildOpenTagWithWarning(
						"relation", warning, xmlEncoder);
				}
				return openTag + FormattedMessageUtils.XmlEncode(relation, xmlEncoder) +
					"</relation>";
			}

			public override string EncloseLogicalOperator(string operatorName)
			{
				return "<logicalOperator>" + 
					FormattedMessageUtils.XmlEncode(operatorName, xmlEncoder) + 
					"</logicalOperator>";
			}

			public override string EncloseValueOperator(string operatorName)
			{
				return "<valueOperator>" + 
					FormattedMessageUtils.XmlEncode(operatorName, xmlEncoder) + 
					"</valueOperator>";
			}

			public override string GetSeparator()
			{
				return "<separator/>";
			}

			public override string EncloseOperationName(string operationName)
			{
				// Wraps the fragments built by the other methods into the complete XML document.
				return FormattedMessageXml.BuildDocument(operationName);
			}

			public override string EncloseAdditionalData(string additionalData)
			{
				return FormattedMessageUtils.EncloseAdditionalData(additionalData, true);
			}

			public override string EncloseAdditionalDataGroup(string groupTitle, string groupData)
			{
				return FormattedMessageUtils.EncloseAdditionalDataGroup(groupTitle, groupData, true, xmlEncoder);
			}

			public override ObjectNameFormattingOptions GetObjectNameFormattingOptions(bool hasShortName)
			{
				ObjectNameFormattingOptions options = ObjectNameFormattingOptions.FormattedMessageXml;
				if (!hasShortName)
				{
					options |= ObjectNameFormattingOptions.IncludeParentPath;
				}
				return options;
			}

			public override string EscapeString(string text)
			{
				return FormattedMessageUtils.XmlEncode(text, xmlEncoder);
			}

			public override string EncodeText(string text)
			{
				return xmlEncoder.XmlElementTextEncode(text);
			}

			protected override void Dispose(bool disposing)
			{
				base.Dispose(disposing);
				// The XmlEncoder is the only resource held; it is set to null after closing so a
				// second Dispose does nothing.
				if (disposing && xmlEncoder != null)
				{
					xmlEncoder.Close();
					xmlEncoder = null;
				}
            }

			#endregion

			#region Members

			/// <summary>
			/// One encoder per formatter, so an instance must be disposed when done and is not
			/// meant for use from several threads at once.
			/// </summary>
			private XmlEncoder xmlEncoder = new XmlEncoder();

			#endregion
        }

		#endregion
	}
}
