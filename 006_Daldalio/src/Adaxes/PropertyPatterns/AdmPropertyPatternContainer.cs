/*
 * Answers which property patterns apply to given directory objects, and which constraints a
 * pattern places on one property. Both pattern queries ask PropertyPatternsQueries for only the
 * objectGuid attribute. ConvertSearchResultsToObjectGuids then flattens the results into an array
 * of GUID values. Constraint lookup goes through PropertyPatternItem.LoadFor on the non-pipelined
 * form of the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.PropertyPatterns
{
	[DirectoryObjectType("adm-PropertyPatternContainer")]
	public class AdmPropertyPatternContainer : AdmContainer, IAdmPropertyPatternContainer
	{
		public AdmPropertyPatternContainer()
		{
		}

		public AdmPropertyPatternContainer(AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry)
		{
		}

		#region IAdmPropertyPatternContainer Members

		public object GetEffectivePropertyPatterns(IAdmTop targetObjectArg)
		{
			if (targetObjectArg == null)
				throw new ArgumentNullException("targetObjectArg");

			// The target is unwrapped to its non-pipelined form before the query runs.
			return ConvertSearchResultsToObjectGuids(
				PropertyPatternsQueries.GetEffectivePropertyPatterns(((IAdmObject)targetObjectArg).AsNonPipelined(), new string[] { "objectGuid" }));
		}

		public object GetEffectivePropertyPatternsEx(string[] targetObjectPathsArg)
		{
			if (targetObjectPathsArg == null)
				throw new ArgumentNullException("targetObjectPathsArg");

			// Each string becomes an AdsPath in input order; an empty array still reaches the
			// query, as an empty list.
			List<AdsPath> objectPaths = new List<AdsPath>(targetObjectPathsArg.Length);
			foreach (string path in targetObjectPathsArg)
				objectPaths.Add(new AdsPath(path));

			return ConvertSearchResultsToObjectGuids(
				PropertyPatternsQueries.GetEffectivePropertyPatterns(objectPaths, new string[] { "objectGuid" }));
		}

		public IAdmPropertyPatternConstraint[] GetPropertyConstraints(IAdmTop admObjectArg, string propertyNameArg)
		{
			ExceptionHelper.ThrowIfNull(admObjectArg, "admObjectArg");
			ExceptionHelper.ThrowIfNullOrEmpty(propertyNameArg, "propertyNameArg");

			PropertyPatternItem item;
			// When no pattern item exists for this property the method returns null rather than an
			// empty array, so callers can tell "no rule" apart from "rule with no constraints".
			if (!PropertyPatternItem.LoadFor(((IAdmObject)admObjectArg).AsNonPipelined(), false).TryGetValue(propertyNameArg, out item))
				return null;

			return item.Constraints.ToArray();
		}

		#endregion

		#region Helpers

		static object[] ConvertSearchResultsToObjectGuids(ICollection<AdmSearchResult> objects)
		{
			var result = new List<object>(objects.Count);
			// Entries without objectGuid are skipped, so the result can be shorter than the search
			// results; only the first value of each entry is taken.
			foreach (var entry in objects)
			{
// ReSharper disable once CanSimplifySetOrMapSizeCheck
				if (entry.Properties.Contains("objectGuid"))
					result.Add(entry.Properties["objectGuid"].Values[0]);
			}
			return result.ToArray();
		}

		#endregion

		#region AdmObject Overrides

		static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(
			typeof(AdmPropertyPatternContainerPipelined),
			typeof(IAdmPropertyPatternContainer)
			);

		public override AdmObjectTypeInfo ObjectTypeInfo
		{
			get { return objectTypeInfo; }
		}

		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			return new AdmPropertyPatternContainerPipelined(this);
		}

		#endregion
	}
}
