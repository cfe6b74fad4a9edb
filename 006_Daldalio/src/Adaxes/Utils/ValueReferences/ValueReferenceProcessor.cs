/*
 * Resolves value references in a set of property values, then records, per property and per value,
 * which references were invalid and which were circular. The resolving context is either given
 * ready-made or built from a target object, an optional custom retriever and an optional alias
 * resolver. Each ResovleValueReferences call replaces both reports, so InvalidReferences and
 * CircularReferences describe only the latest call; before any call they read as empty
 * dictionaries.
 */
using System;
using System.Collections.Generic;
using Adsi = Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Implements processing of value references for a value
	/// </summary>
	internal sealed class ValueReferenceProcessor
	{
		public ValueReferenceProcessor(ResolveValueReferenceContext context)
		{
			if (context == null)
				throw new ArgumentNullException(nameof(context));

			this.context = context;
		}

		public ValueReferenceProcessor(IAdmObject targetObject, IPropertyValueRetriever customDataRetriever) : this(targetObject, customDataRetriever, (IPropertyAliasResolver)null)
		{
		}

		/// <summary>
		/// A null aliasResolver lets the context builder create its default resolver for the target
		/// object. A null customDataRetriever means only the object's own values are read.
		/// </summary>
		public ValueReferenceProcessor(IAdmObject targetObject, IPropertyValueRetriever customDataRetriever, IPropertyAliasResolver aliasResolver)
		{
			if (targetObject == null)
				throw new ArgumentNullException(nameof(targetObject));

			var builder = new AdmObjectResolveValueReferenceContextBuilder(targetObject);
			this.context = builder.SetCustomValueRetriever(customDataRetriever)
				.SetAliasResolver(aliasResolver)
				.BuildResult();
		}

		#region Public properties

		/// <summary>
		/// A collection of invalid value references in the selected objects
		/// </summary>
		public IDictionary<string, IDictionary<string, IList<string>>> InvalidReferences
		{
			get
			{
				// Created lazily with case-insensitive keys, so callers can read an empty report
				// before any resolution.
				if (invalidReferences == null)
				{
					invalidReferences = new Dictionary<string, IDictionary<string, IList<string>>>(StringComparer.OrdinalIgnoreCase);
				}
				return invalidReferences;
			}
		}
		/// <summary>
		/// A collection of value references producing circular references
		/// </summary>
		public IDictionary<string, IDictionary<string, IList<string>>> CircularReferences
		{
			get
			{
				if (circularReferences == null)
				{
					circularReferences = new Dictionary<string, IDictionary<string, IList<string>>>(StringComparer.OrdinalIgnoreCase);
				}
				return circularReferences;
			}
		}

		#endregion

		#region Public functions

		public IDictionary<string, object[]> ResovleValueReferences(IDictionary<string, object[]> propInfo)
		{
			if (propInfo == null)
				throw new ArgumentNullException(nameof(propInfo));

			// The reports are cleared first, so if resolution throws, the getters return empty
			// reports instead of results from an earlier call.
			invalidReferences = null;
			circularReferences = null;

			ValueReferenceResolver resolver = new ValueReferenceResolver(propInfo, context);

			IDictionary<string, object[]> resolverRes = resolver.ResolveAllValueReferences(true);
			// Both reports are built only after ResolveAllValueReferences has run, from the same
			// resolver instance.
			this.invalidReferences = GetInvalidReferences(resolver);
			this.circularReferences = GetCircularValueReferences(resolver);
			return resolverRes;
		}

		/// <summary>
		/// Maps each property name (case-insensitive) to a map from each value's text
		/// (case-sensitive) to its invalid references. Properties without invalid references are
		/// left out. Example: property title with value V holding one invalid reference R gives
		/// title → {V → [R]}.
		/// </summary>
		static IDictionary<string, IDictionary<string, IList<string>>> GetInvalidReferences(
			ValueReferenceResolver valueReferenceResolver)
		{
			var result = new Dictionary<string, IDictionary<string, IList<string>>>(StringComparer.OrdinalIgnoreCase);
			foreach (var propertyValues in valueReferenceResolver.ValuesWithValueReferences)
			{
				var valuesReferences = new Dictionary<string, IList<string>>(StringComparer.Ordinal);
				foreach (var value in propertyValues.Value)
				{
					if (value.InvalidValueReferences.Count > 0)
					{
						var list = new List<string>(value.InvalidValueReferences);
						valuesReferences.Add(value.ToString(), list);
					}
				}
				if (valuesReferences.Count > 0)
				{
					result.Add(propertyValues.Key, valuesReferences);
				}
			}
			return result;
		}

		static Dictionary<string, IDictionary<string, IList<string>>> GetCircularValueReferences(
			ValueReferenceResolver valueReferenceResolver)
		{
			var result = new Dictionary<string, IDictionary<string, IList<string>>>(StringComparer.OrdinalIgnoreCase);
			foreach (var pair in valueReferenceResolver.ValuesWithValueReferences)
			{
				// Unlike the invalid-reference report, value keys here are compared ignoring case.
				var valuesReferences = new Dictionary<string, IList<string>>(StringComparer.OrdinalIgnoreCase);
				foreach (var propWithReferences in pair.Value)
				{
					var circular = new List<string>();
					foreach (var valueRef in propWithReferences.FindAllValueReferences())
					{
						// A reference found in the value is kept only when the resolver marks it
						// as circular; values with none are omitted.
						if (valueReferenceResolver.IsValueReferenceCircular(valueRef))
							circular.Add(valueRef.ToString());
					}
					if (circular.Count > 0)
						valuesReferences.Add(propWithReferences.ToString(), circular);
				}
				if (valuesReferences.Count > 0)
					result.Add(pair.Key, valuesReferences);
			}

			return result;
		}
		#endregion

		readonly ResolveValueReferenceContext context;

		IDictionary<string, IDictionary<string, IList<string>>> invalidReferences;
		IDictionary<string, IDictionary<string, IList<string>>> circularReferences;
	}
}
