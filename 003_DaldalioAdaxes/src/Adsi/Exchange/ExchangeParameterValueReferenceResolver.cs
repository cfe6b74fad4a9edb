using System;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// Resolves the value references ("%property%") in the value of an Exchange parameter, by the
	/// type of that value: a string, a date (given as a string with value references) or an object
	/// reference (its DN). Problems are added to the warnings; a value that can not be resolved
	/// comes back as null.
	/// </summary>
	internal abstract class ExchangeParameterValueReferenceResolver
	{
		#region Construction

		protected ExchangeParameterValueReferenceResolver()
		{
		}

		/// <summary>
		/// Returns the resolver for values of the given type.
		/// </summary>
		public static ExchangeParameterValueReferenceResolver Create(Type valueType)
		{
			if (valueType == null)
				throw new ArgumentNullException("valueType");

			if (valueType == typeof(string))
				return new StringValueResolver();
			if (valueType == typeof(DateTime))
				return new DateTimeValueResolver();
			if (typeof(AdmObjectReference).IsAssignableFrom(valueType))
				return new ObjectReferenceValueResolver();

			// Other values (proxy addresses, permissions) hold no value references of their own.
			return new UnchangedValueResolver();
		}

		#endregion

		#region Public methods

		public object ResolveValueReferences(object value, ResolveValueReferenceContext context,
			string parameterDisplayNameArg, List<string> warnings)
		{
			if (context == null)
				throw new ArgumentNullException("context");
			if (warnings == null)
				throw new ArgumentNullException("warnings");

			if (value == null)
				return null;

			return ResolveValueReferencesCore(value, context, parameterDisplayNameArg, warnings);
		}

		#endregion

		#region Protected methods

		protected abstract object ResolveValueReferencesCore(object value, ResolveValueReferenceContext context,
			string parameterDisplayNameArg, List<string> warnings);

		/// <summary>
		/// Resolves the value references of a string; a string without '%' is returned as it is.
		/// </summary>
		protected static string ResolveString(string value, ResolveValueReferenceContext context,
			List<string> warnings)
		{
			if (!ValueReferenceExpression.ContainsValueReferencesDelimiter(value))
				return value;

			SingleValueReferenceResolver resolver = new SingleValueReferenceResolver(
				context,
				AdsiStrings.InvalidValueRefExchangeParamTemplate,
				AdsiStrings.InvalidValueRefsExchangeParamTemplate,
				AdsiStrings.ValueRefsResolvedToEmptyStrTemplate);
			string result = resolver.ResolveValueReference(value);
			warnings.AddRange(resolver.Warnings);

			return result;
		}

		#endregion

		#region Resolvers

		private sealed class StringValueResolver : ExchangeParameterValueReferenceResolver
		{
			protected override object ResolveValueReferencesCore(object value, ResolveValueReferenceContext context,
				string parameterDisplayNameArg, List<string> warnings)
			{
				string result = ResolveString((string)value, context, warnings);
				return string.IsNullOrEmpty(result) ? null : result;
			}
		}

		private sealed class DateTimeValueResolver : ExchangeParameterValueReferenceResolver
		{
			protected override object ResolveValueReferencesCore(object value, ResolveValueReferenceContext context,
				string parameterDisplayNameArg, List<string> warnings)
			{
				string stringValue = value as string;
				if (stringValue == null)
				{
					// A date is already resolved.
					return value;
				}

				string resolved = ResolveString(stringValue, context, warnings);
				if (string.IsNullOrEmpty(resolved))
					return null;

				DateTime result;
				if (DateTime.TryParse(resolved, CultureInfo.CurrentCulture, DateTimeStyles.None, out result) ||
					DateTime.TryParse(resolved, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
				{
					return result;
				}

				warnings.Add(string.Format(CultureInfo.CurrentCulture,
					AdsiStrings.ValueRefsResolvedToInvalidDateTemplate, parameterDisplayNameArg, resolved));
				return null;
			}
		}

		private sealed class ObjectReferenceValueResolver : ExchangeParameterValueReferenceResolver
		{
			protected override object ResolveValueReferencesCore(object value, ResolveValueReferenceContext context,
				string parameterDisplayNameArg, List<string> warnings)
			{
				AdmObjectReference reference = (AdmObjectReference)value;
				string dn = reference.ObjectDN;
				if (!ValueReferenceExpression.ContainsValueReferencesDelimiter(dn))
					return reference;

				string resolvedDN = ResolveString(dn, context, warnings);
				if (string.IsNullOrEmpty(resolvedDN))
					return null;

				try
				{
					AdmObjectReference result = new AdmObjectReference();
					result.ObjectDN = resolvedDN;
					return result;
				}
				catch (Exception)
				{
					warnings.Add(string.Format(CultureInfo.CurrentCulture,
						AdsiStrings.ValueRefsResolvedToInvalidDNTemplate, parameterDisplayNameArg, resolvedDN));
					return null;
				}
			}
		}

		private sealed class UnchangedValueResolver : ExchangeParameterValueReferenceResolver
		{
			protected override object ResolveValueReferencesCore(object value, ResolveValueReferenceContext context,
				string parameterDisplayNameArg, List<string> warnings)
			{
				return value;
			}
		}

		#endregion
	}
}
