using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Globalization;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Resolves a directory property string value containing Adaxes value references.
	/// </summary>
	public class SingleValueReferenceResolver
	{
		#region Private Fields

		/// <summary>
		/// Instance of the <see cref="ResolveValueReferenceContext"/> using theirresolution.
		/// </summary>
		private readonly ResolveValueReferenceContext context;

		/// <summary>
		/// Warning text in case of a single value reference.
		/// </summary>
		private readonly string singleInvalidReferenceWarningTemplate;

		/// <summary>
		/// Warning text in case of multiple invalid value references.
		/// </summary>
		private readonly string multiInvalidReferencesWarningTemplate;

		/// <summary>
		/// Warning text in case the value reference resolution returned an empty string.
		/// </summary>
		private readonly string emptyResultWarningTemplate;

		/// <summary>
		/// Warnings that occured during the value reference resolution.
		/// </summary>
		private readonly List<string> warnings;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SingleValueReferenceResolver"/> class with
		/// the specified arguments.
		/// </summary>
		/// <param name="context">
		/// Instance of <see cref="ResolveValueReferenceContext"/>.
		/// It cannot be <see langword="null"/>.
		/// </param>
		/// <param name="singleInvalidReferenceWarningTemplate">
		/// Template used in a warning in cases of a single invalid value reference. Optional. Can be <see langword="null"/> or empty.
		/// </param>
		/// <param name="multiInvalidReferencesWarningTemplate">
		/// Template used in a warning in cases of multiple invalid value references. Optional. Can be <see langword="null"/> or empty.
		/// </param>
		/// <param name="emptyResultWarningTemplate">
		/// Template used in a warning in case the resolution of the value reference or value
		/// reference expression results in an empty string. Optional. Can be <see langword="null"/> or empty.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="context"/> is <see langword="null"/>.
		/// </exception>
		public SingleValueReferenceResolver(ResolveValueReferenceContext context, string singleInvalidReferenceWarningTemplate, string multiInvalidReferencesWarningTemplate, string emptyResultWarningTemplate)
		{
			this.context = context ?? throw new ArgumentNullException("context");
			this.singleInvalidReferenceWarningTemplate = singleInvalidReferenceWarningTemplate;
			this.multiInvalidReferencesWarningTemplate = multiInvalidReferencesWarningTemplate;
			this.emptyResultWarningTemplate = emptyResultWarningTemplate;
			this.warnings = new List<string>();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the warnings that occured during resolution.
		/// </summary>
		public string[] Warnings
		{
			get
			{
				return this.warnings.ToArray();
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Resolves the <paramref name="value"/> string containing Adaxes value references.
		/// </summary>
		/// <param name="value">A string directory property value to resolve.</param>
		/// <returns>
		/// A resulting directory property value with value references expanded to the appropriate values,
		/// or <paramref name="value"/> itself if it is <see langword="null"/> or empty.
		/// </returns>
		public string ResolveValueReference(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}

			// create identifier of the key to map to
			string generatedKey = Guid.NewGuid().ToString("D");

			// fill the dictionary of values used for resolution of value references
			Dictionary<string, object[]> values = new Dictionary<string, object[]>();
			values.Add(generatedKey, new object[] { value });

			// resolve all value references
			ValueReferenceResolver resolver = new ValueReferenceResolver(values, this.context);
			IDictionary<string, object[]> resolvedValues = resolver.ResolveAllValueReferences(true);

			// copies the value for the given key so we can be sure that the result string will be put into the generated key by resolver
			// since the method is expected to resolve an arbitrary property value we should have a default value if the required property doesn't exist
			string result = string.Empty;
			if (resolvedValues.Count > 0 && resolvedValues.ContainsKey(generatedKey))
			{
				object[] resolvedValue = resolvedValues[generatedKey];
				if (resolvedValue.Length > 0)
				{
					// A missing key, an empty array or a non-string result all leave the result as
					// an empty string, which triggers the empty-result warning below.
					if (resolvedValue[0] != null && resolvedValue[0] is string)
					{
						result = (string)resolvedValue[0];
					}
				}
			}

			// we only need to generate a warning for the first overall value (it's the whole value of the property).

			PropertyValueWithValueReferences[] propValWithValueRefs;
			if (resolver.ValuesWithValueReferences.TryGetValue(generatedKey, out propValWithValueRefs) && propValWithValueRefs.Length != 0)
			{
				// store all invalid reference warnings
				ReadOnlyCollection<string> invalidRefs = propValWithValueRefs[0].InvalidValueReferences;
				// A warning is added only when both templates are set. If either one is null or
				// empty, invalid references are silently ignored.
				if (invalidRefs.Count > 0 &&
					!string.IsNullOrEmpty(this.singleInvalidReferenceWarningTemplate) &&
					!string.IsNullOrEmpty(this.multiInvalidReferencesWarningTemplate)
				)
				{
					string error = BuildInvalidReferenceErrorMessage(invalidRefs);
					this.warnings.Add(error);
				}
			}

			// process the result value
			if (string.IsNullOrEmpty(result) && !string.IsNullOrEmpty(this.emptyResultWarningTemplate))
			{
				string warning = string.Format(CultureInfo.CurrentCulture, this.emptyResultWarningTemplate, FormattedMessageUtils.EnclosePropertyValue(value, false));
				this.warnings.Add(warning);
			}

			return result;
		}

		/// <summary>
		/// Clears the warnings that occurred during resolution.
		/// </summary>
		public void ClearWarnings()
		{
			this.warnings.Clear();
		}

		/// <summary>
		/// Builds a warning message where all invalid references are listed.
		/// </summary>
		/// <param name="invalidReferences">Array of invalidreferences. Cannot be <see langword="null"/>.</param>
		/// <returns>Resulting warning message.</returns>
		private string BuildInvalidReferenceErrorMessage(ReadOnlyCollection<string> invalidReferences)
		{
			// The single template takes one argument. The multi template takes two: the list of
			// all references except the last, and the last reference.
			if (invalidReferences.Count == 1)
			{
				return string.Format(CultureInfo.CurrentCulture, this.singleInvalidReferenceWarningTemplate, FormattedMessageUtils.EnclosePropertyValue(invalidReferences[0], false));
			}
			
			StringBuilder formattedInvalidReferences = new StringBuilder();
			// Joins all references except the last with ", ". For example, with references a, b
			// and c, the arguments are "a, b" and "c".
			for (int i = 0; i < invalidReferences.Count - 1; i++)
			{
				formattedInvalidReferences.Append(FormattedMessageUtils.EnclosePropertyValue(invalidReferences[i], false));
				if (i < invalidReferences.Count - 2)
				{
					formattedInvalidReferences.Append(@", ");
				}
			}
			
			return string.Format(CultureInfo.CurrentCulture, this.multiInvalidReferencesWarningTemplate, formattedInvalidReferences, 
                FormattedMessageUtils.EnclosePropertyValue(invalidReferences[invalidReferences.Count - 1], false));
		}
		#endregion
	}
}
