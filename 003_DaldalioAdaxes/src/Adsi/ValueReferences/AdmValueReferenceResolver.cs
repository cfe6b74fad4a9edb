/*
 * Exposes a ValueReferenceResolver to COM. Init must be called first. It turns the value templates
 * into a case-insensitive dictionary and builds an alias resolver and a syntax detector from the
 * service schema. Until then, every other member except UnresolvedValueGuid throws
 * InvalidOperationException through ResolverInfo. Each resolving call plugs its property source, a
 * property list or an ADM object, into a shared retriever and clears it in finally. Results are
 * returned as key/value pairs, with the resolver's unresolved marker swapped for a fixed GUID
 * string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.ValueReferences;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using SoftUtils = Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.ValueReferences
{
	/// <summary>
	/// Implementation of value reference resolver.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("DBC08393-B061-43EF-B06F-72497BD87424")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1409:ComVisibleTypesShouldBeCreatable", Justification = "The class is a part of ADSI instances. It cannot be created on its own.")]
	public class AdmValueReferenceResolver : IAdmValueReferenceResolver
	{
		#region Value receiver

		/// <summary>
		/// The resolver context is built once around this retriever, and the real value source is
		/// swapped in for each call. With no source set, lookups return null.
		/// </summary>
		private class ResolverValueRetriever : PropertyValueRetriever
		{
			private PropertyValueRetriever innerRetriever;

			public override object[] GetPropertyValues(string propertyName)
			{
				if (innerRetriever == null)
				{
					return null;
				}
				return innerRetriever.GetPropertyValues(propertyName);
			}

			public void SetInnerRetriever(PropertyValueRetriever retriever)
			{
				innerRetriever = retriever;
			}
		}

		#endregion

		/// <summary>
		/// Keeps the resolver together with the retriever its context reads values through, so the
		/// source can change without rebuilding the resolver.
		/// </summary>
		class InnerResolverInfo
		{
			private readonly ValueReferenceResolver resolver;
			private readonly ResolverValueRetriever valueRetriever;

			public InnerResolverInfo(
				Dictionary<string, object[]> valueWithValueReferences,
				IPropertyAliasResolver aliasResolver,
				IPropertySyntaxDetector propertySyntaxDetector,
				string objectClass,
				DirectoryTypes directoryTypes)
			{
				valueRetriever = new ResolverValueRetriever();

				var context = new ResolveValueReferenceContext(aliasResolver, valueRetriever, propertySyntaxDetector)
				{
					ObjectClass = objectClass,
					DirectoryTypes = directoryTypes
				};
				resolver = new ValueReferenceResolver(valueWithValueReferences, context);
			}

			public ValueReferenceResolver Resolver
			{
				get
				{
					return resolver;
				}
			}

			public void SetPropertyListRetriever(IADsPropertyList propertyList)
			{
				var admPropListRetriever = new SoftUtils.ValueReferences.AdmPropertyListValueRetriever(propertyList);
				valueRetriever.SetInnerRetriever(admPropListRetriever);
			}

			public void SetAdmObjectRetriever(IAdmTop admObj)
			{
				var valueReceriver = new SoftUtils.ValueReferences.AdmTopPropertyValueRetriever(admObj);
				valueRetriever.SetInnerRetriever(valueReceriver);
			}

			public void ResetRetriever()
			{
				valueRetriever.SetInnerRetriever(null);
			}
		}

		/// <summary>
		/// This string stands in for values that could not be resolved. It is exposed through
		/// UnresolvedValueGuid so callers can recognise it in results.
		/// </summary>
		private const string unresolvedValueGuid = "{73afdca2-b402-408e-b5c0-e5be11a177a9}";

		private InnerResolverInfo resolverInfo;

		public string UnresolvedValueGuid
		{
			get { return unresolvedValueGuid; }
		}

		/// <summary>
		/// Calling Init again discards the previous resolver and builds a new one from the given
		/// arguments.
		/// </summary>
		public void Init(string objectClassArg, IAdmKeyValuePair[] valueTemplatesArg, IAdmAttributeAlias[] aliasesArg,
			IAdmServiceContext contextArg, DirectoryTypes directoryTypesArg)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectClassArg, "objectClassArg");
			if (valueTemplatesArg == null)
			{
				throw new ArgumentNullException("valueTemplatesArg");
			}
			if (contextArg == null)
			{
				throw new ArgumentNullException("contextArg");
			}
			if (aliasesArg == null)
			{
				throw new ArgumentNullException("aliasesArg");
			}

			var valueTemplates = ConvertValueTemplatesToDictionary(valueTemplatesArg);
			var aliasResolver = new SoftUtils.ValueReferences.SchemaBasedPropertyAliasResolver(objectClassArg, contextArg.Schema, aliasesArg);
			var propertySyntaxDetector = new ServiceSchemaPropertySyntaxDetector(contextArg.Schema);

			resolverInfo = new InnerResolverInfo(valueTemplates, aliasResolver, propertySyntaxDetector,
				objectClassArg, directoryTypesArg);
		}

		/// <summary>
		/// Lists each property that has a value holding a circular reference. The result is the
		/// property key plus one array per value, containing the circular names found in that
		/// value. For example, with two values where only the second refers to X circularly, the
		/// result is [[], ["X"]]. Properties without circular references are left out.
		/// </summary>
		public IAdmKeyValuePair[] GetCircularReferences()
		{
			var resultList = new List<IAdmKeyValuePair>();
			var resolver = ResolverInfo.Resolver;

			foreach (var valsWithValRefs in resolver.ValuesWithValueReferences)
			{
				bool currentIsInvalid = false;
				var singleValueRefs = new List<object>(valsWithValRefs.Value.Length);
				foreach (var singleValueValRefs in valsWithValRefs.Value)
				{
					var currentValueValRefsList = singleValueValRefs.FindAllValueReferences();
					var currententValueNamesList = new List<object>(currentValueValRefsList.Count);
					foreach (var valRef in currentValueValRefsList)
					{
						if (resolver.IsValueReferenceCircular(valRef))
						{
							currententValueNamesList.Add(valRef.PropertyNameOrAlias);
							currentIsInvalid = true;
						}
					}

					singleValueRefs.Add(currententValueNamesList.ToArray());
				}

				if (currentIsInvalid)
				{
					var singleResultItem = new AdmKeyValuePair()
					{
						Key = valsWithValRefs.Key,
						Value = singleValueRefs.ToArray(),
					};
					resultList.Add(singleResultItem);
				}
			}

			return resultList.ToArray();
		}

		public IAdmKeyValuePair[] ResolveAllValueReferences(IADsPropertyList propertyListArg)
		{
			if (propertyListArg == null)
			{
				throw new ArgumentNullException("propertyListArg");
			}

			// The source is set just for this call and reset in finally, so a later call never
			// reads a stale source, even when resolution throws.
			ResolverInfo.SetPropertyListRetriever(propertyListArg);
			try
			{
				var values = ResolverInfo.Resolver.ResolveAllValueReferences(false);
				return ConvertToKeyValuePairs(values);
			}
			finally
			{
				ResolverInfo.ResetRetriever();
			}
		}

		/// <summary>
		/// Same as ResolveAllValueReferences, but values are read from an ADM object instead of a
		/// property list.
		/// </summary>
		public IAdmKeyValuePair[] ResolveAllValueReferences2(IAdmTop admObjectArg)
		{
			if (admObjectArg == null)
			{
				throw new ArgumentNullException("admObjectArg");
			}

			ResolverInfo.SetAdmObjectRetriever(admObjectArg);
			try
			{
				var values = ResolverInfo.Resolver.ResolveAllValueReferences(false);
				return ConvertToKeyValuePairs(values);
			}
			finally
			{
				ResolverInfo.ResetRetriever();
			}
		}

		/// <summary>
		/// Merges the invalid references of all values of a property into one string array.
		/// Properties with none are omitted.
		/// </summary>
		public IAdmKeyValuePair[] GetInvalidValueReferences()
		{
			var resultList = new List<IAdmKeyValuePair>();

			foreach (var values in ResolverInfo.Resolver.ValuesWithValueReferences)
			{
				List<string> allReferencesForKey = null;
				foreach (var singleValue in values.Value)
				{
					var currentReferences = singleValue.InvalidValueReferences;
					if (currentReferences.Count > 0)
					{
						if (allReferencesForKey == null)
						{
							allReferencesForKey = new List<string>();
						}
						allReferencesForKey.AddRange(currentReferences);
					}
				}

				if (allReferencesForKey != null)
				{
					resultList.Add(new AdmKeyValuePair(values.Key, allReferencesForKey.ToArray()));
				}
			}

			return resultList.ToArray();
		}

		public IAdmKeyValuePair[] ResolveDependentValueReferences(string propertyNameArg, int valueIndexArg, bool updateValueItselfArg, IADsPropertyList propertyListArg)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyNameArg, "propertyName");

			if (propertyListArg == null)
			{
				throw new ArgumentNullException("propertyListArg");
			}

			// Uses the same set-then-reset pattern, so the property list is visible only while
			// dependent references are resolved.
			ResolverInfo.SetPropertyListRetriever(propertyListArg);
			try
			{
				var values = ResolverInfo.Resolver.ResolveDependentValueReferences(propertyNameArg,
					valueIndexArg, updateValueItselfArg);

				return ConvertToKeyValuePairs(values);
			}
			finally
			{
				ResolverInfo.ResetRetriever();
			}
		}

		/// <summary>
		/// These also go through ResolverInfo, so they throw if Init has not been called.
		/// </summary>
		public void DisableValueGenerationForProperty(string propertyNameArg)
		{
			ResolverInfo.Resolver.DisableGenerationForProperty(propertyNameArg);
		}

		public void EnableValueGenerationForProperty(string propertyNameArg)
		{
			ResolverInfo.Resolver.EnableGenerationForProperty(propertyNameArg);
		}


		private InnerResolverInfo ResolverInfo
		{
			get
			{
				if (resolverInfo == null)
				{
					throw new InvalidOperationException(AdsiStrings.ErrorNotInitialized);
				}
				return resolverInfo;
			}
		}

		#region Support functions

		/// <summary>
		/// Null or empty value arrays become empty arrays. Values that are the resolver's
		/// UnresolvedValue object, compared by reference, are replaced with the GUID string.
		/// </summary>
		private static IAdmKeyValuePair[] ConvertToKeyValuePairs(IDictionary<string, object[]> values)
		{
			var resultList = new List<IAdmKeyValuePair>(values.Count);
			foreach (var val in values)
			{
				object[] newVal;
				if (val.Value == null || val.Value.Length == 0)
				{
					newVal = Array.Empty<object>();
				}
				else
				{
					var innerList = new List<object>(val.Value.Length);
					foreach (var singleVal in val.Value)
					{
						var innerVal = singleVal;
						if (innerVal == ValueReferenceResolver.UnresolvedValue)
						{
							innerVal = unresolvedValueGuid;
						}
						innerList.Add(innerVal);
					}
					newVal = innerList.ToArray();
				}

				var resultPair = new AdmKeyValuePair
				{
					Key = val.Key,
					Value = newVal,
				};
				resultList.Add(resultPair);
			}
			return resultList.ToArray();
		}

		/// <summary>
		/// A null key throws, and so does a key repeating an earlier one in any letter case, such
		/// as "cn" followed by "CN". A value that is not an object[] fails the cast.
		/// </summary>
		private static Dictionary<string, object[]> ConvertValueTemplatesToDictionary(IAdmKeyValuePair[] valueTemplates)
		{
			var retValue = new Dictionary<string, object[]>(StringComparer.OrdinalIgnoreCase);
			foreach (var item in valueTemplates)
			{
				if (item.Key == null)
				{
					throw new ArgumentException(AdsiStrings.ErrorItemEmptyKey, "valueTemplates");
				}

				if (retValue.ContainsKey(item.Key))
				{
					throw new ArgumentException(
						string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorMoreOneItemKeyTemplate, item.Key),
						"valueTemplates");
				}

				retValue.Add(item.Key, (object[])item.Value);
			}

			return retValue;
		}

		#endregion
	}
}
