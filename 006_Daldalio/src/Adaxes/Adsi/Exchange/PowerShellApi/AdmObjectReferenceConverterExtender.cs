/*
 * Extension methods that turn API-specific object ids into AdmObjectReference values. Ids the
 * converter cannot resolve are kept as references that carry only UnknownObjectId.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	internal static class AdmObjectReferenceConverterExtender
	{
		#region Public members

		/// <summary>
		/// Null gives null. Any other id always gives a reference: the resolved one, or an
		/// unresolved one that holds the raw id.
		/// </summary>
		public static AdmObjectReference ConvertToObjectReference(this IAdmObjectReferenceConverter converter,
			string apiSpecificObjectId)
		{
			if (apiSpecificObjectId == null)
			{
				return null;
			}

			AdmObjectReference objRef;
			if (converter.TryGetObjectReference(apiSpecificObjectId, out objRef))
			{
				return objRef;
			}

			return new AdmObjectReference()
			{
				UnknownObjectId = apiSpecificObjectId,
			};
		}

		/// <summary>
		/// Null or empty input gives null rather than an empty array, and so does input whose ids
		/// are all null or empty. For example, {"", "x"} gives a one-element array for "x".
		/// </summary>
		public static AdmObjectReference[] ConvertToObjectReferences(this IAdmObjectReferenceConverter converter,
			ICollection<string> apiSpecificObjectIds)
		{
			if (apiSpecificObjectIds == null || apiSpecificObjectIds.Count == 0)
			{
				return null;
			}

			List<AdmObjectReference> objRefs = new List<AdmObjectReference>(apiSpecificObjectIds.Count);
			foreach (string apiSpecificObjectId in apiSpecificObjectIds)
			{
				if (!string.IsNullOrEmpty(apiSpecificObjectId))
				{
					AdmObjectReference objRef = converter.ConvertToObjectReference(apiSpecificObjectId);
					objRefs.Add(objRef);
				}
			}
			if (objRefs.Count == 0)
			{
				return null;
			}

			return objRefs.ToArray();
		}

		#endregion
	}
}
