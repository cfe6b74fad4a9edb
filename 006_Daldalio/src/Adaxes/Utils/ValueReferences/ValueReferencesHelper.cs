/*
 * Resolves value references in a single string, against either a target object or a prepared
 * context. The processor's invalid-reference report is turned into warning texts built from
 * caller-supplied format templates. The string is stored as the only value of a temporary property
 * named by a fresh GUID, passed through ValueReferenceProcessor, and read back. Warnings and
 * ResolvedToEmptyString are reset on each call and describe only the most recent one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ADSI = Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// A class helping to resolve value references and handle warnings for it.
	/// </summary>
	internal class ValueReferencesHelper
	{
		/// <summary>
		/// Initializes a new instace of the <see cref="ValueReferencesHelper"/> class.
		/// </summary>
		/// <param name="strWarningTemplateForSingleReference">A format used
		/// to create a warning message for a single invalid value reference.</param>
		/// <param name="strWarningTemplateForMultiReferences">A format used
		/// to create a warning message for multiple invalid value references.</param>
		public ValueReferencesHelper(string strWarningTemplateForSingleReference, string strWarningTemplateForMultiReferences, string strWarningTemplateForEmptyResult)
		{
			// Only the two invalid-reference templates are required; a null or empty empty-result
			// template switches that warning off.
			ExceptionHelper.ThrowIfNullOrEmpty(
				strWarningTemplateForSingleReference, "strWarningTemplateForSingleReference");
			ExceptionHelper.ThrowIfNullOrEmpty(
				strWarningTemplateForMultiReferences, "strWarningTemplateForMultiReferences");

			this.strWarningTemplateForSingleReference = strWarningTemplateForSingleReference;
			this.strWarningTemplateForMultiReferences = strWarningTemplateForMultiReferences;
			this.strWarningTemplateForEmptyResult = strWarningTemplateForEmptyResult;
		}

		/// <summary>
		/// Whether value references trasformed to an empty string.
		/// </summary>
		public bool ResolvedToEmptyString
		{
			get
			{
				return resolvedToEmptyString;
			}
		}

		public string[] Warnings
		{
			get
			{
				// Returns a copy of the warnings from the last resolve call.
				return warnings.ToArray();
			}
		}

		public string ResolveValueReference(string value, ADSI.IAdmTop targetObjectArg)
		{
			return ResolveValueReference(value, targetObjectArg, null);
		}

		public string ResolveValueReference(string value, ADSI.IAdmTop targetObjectArg, IPropertyValueRetriever customDataRetriever)
		{
			return ResolveValueReference(value, targetObjectArg, customDataRetriever, null);
		}

		public string ResolveValueReference(string value, ADSI.IAdmTop targetObjectArg, IPropertyValueRetriever customDataRetriever, IPropertyAliasResolver aliasResolver)
		{
			ValueReferenceProcessor processor = new ValueReferenceProcessor((IAdmObject)targetObjectArg, customDataRetriever, aliasResolver);
			return ResolveValueReference(value, processor);
		}

		public string ResolveValueReference(string value, ResolveValueReferenceContext context)
		{
			ValueReferenceProcessor processor = new ValueReferenceProcessor(context);
			return ResolveValueReference(value, processor);
		}

		string ResolveValueReference(string value, ValueReferenceProcessor processor)
		{
			this.warnings = new List<string>();
			this.resolvedToEmptyString = false;

			// Null or empty input is returned unchanged with no warnings, and the processor is not
			// called.
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}

			// A new GUID serves as the property name, so it is unlikely to clash with a real
			// attribute, and the resolved value is read back under exactly this key.
			string attributeName = Guid.NewGuid().ToString("D");
			Dictionary<string, object[]> attributes = new Dictionary<string, object[]>();
			attributes.Add(attributeName, new object[] { value });
			IDictionary<string, object[]> resolveRes = processor.ResovleValueReferences(attributes);
			// An empty result dictionary is taken to mean the value resolved to nothing. This sets
			// ResolvedToEmptyString and, when a template is given, adds the empty-result warning.
			this.resolvedToEmptyString = resolveRes.Count == 0;
			string resultString = string.Empty;
			if (resolveRes.Count > 0 && resolveRes.ContainsKey(attributeName))
			{
				object[] values = resolveRes[attributeName];
				// Only a string first value is returned; any other type leaves the result as an
				// empty string.
				if (values.Length > 0 && values[0].GetType() == typeof(string))
					resultString = (string)values[0];
			}

			if (processor.InvalidReferences.Count > 0)
			{
				var iwMessages = new List<string>(processor.InvalidReferences.Count);

				foreach (KeyValuePair<string, IDictionary<string, IList<string>>> wObjItem in processor.InvalidReferences)
				{
					foreach (KeyValuePair<string, IList<string>> paramItem in wObjItem.Value)
					{
						// Adds one warning for each value that has invalid references, listing all
						// of that value's bad references in one message.
						string errorMessage = BuildInvalidReferenceErrorMessage(paramItem.Value);

						iwMessages.Add(errorMessage);
					}
				}

				warnings.AddRange(iwMessages);
			}

			if (ResolvedToEmptyString && !string.IsNullOrEmpty(this.strWarningTemplateForEmptyResult))
			{
				// The template receives the original, unresolved input as {0}.
				string message = String.Format(CultureInfo.CurrentCulture, this.strWarningTemplateForEmptyResult, value);
				warnings.Add(message);
			}

			return resultString;
		}

		string BuildInvalidReferenceErrorMessage(IList<string> invalidReferences)
		{
			if (invalidReferences.Count == 1)
			{
				string iwMessage = String.Format(CultureInfo.CurrentCulture, strWarningTemplateForSingleReference,
					FormattedMessageUtils.EnclosePropertyValue(invalidReferences[0], false));
				return iwMessage;
			}

			// For several references, {0} gets all but the last joined by ", ", and {1} gets the
			// last one. Example: for references a, b, c, the loop runs i = 0 and 1, the comma is
			// added only after i = 0, so {0} is "enclosed a, enclosed b" and {1} is "enclosed c".
			StringBuilder strBuilder = new StringBuilder();
			for (int i = 0; (i < invalidReferences.Count - 1); i++)
			{
				strBuilder.Append(FormattedMessageUtils.EnclosePropertyValue(invalidReferences[i], false));
				if (i < (invalidReferences.Count - 2))
				{
					strBuilder.Append(", ");
				}
			}

			return String.Format(CultureInfo.CurrentCulture,
				this.strWarningTemplateForMultiReferences,
				strBuilder,
				FormattedMessageUtils.EnclosePropertyValue(invalidReferences[invalidReferences.Count - 1], false));
		}

		readonly string strWarningTemplateForSingleReference;
		readonly string strWarningTemplateForMultiReferences;
		readonly string strWarningTemplateForEmptyResult;
		bool resolvedToEmptyString;
		List<string> warnings;
	}
}
