/*
 * Mutable web-side copy of object picker settings, built from the COM parameters object by Create
 * or from JSON by its constructor.
 */
using System;
using System.Text.Json.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models.Directory.Criteria;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Models.WebApp
{
	public class SelectObjectParametersDto
	{
		public DirectoryObjectReferenceDto BaseObject { get; set; }

		public CriteriaDto Criteria { get; set; }

		public bool DirectChildrenOnly { get; set; }

		public bool AllowMultipleSelection { get; set; }

		[JsonConstructor]
		public SelectObjectParametersDto(
			DirectoryObjectReferenceDto baseObject, 
			CriteriaDto criteria, 
			bool directChildrenOnly, 
			bool allowMultipleSelection)
		{
			BaseObject = baseObject;
			Criteria = criteria;
			DirectChildrenOnly = directChildrenOnly;
			AllowMultipleSelection = allowMultipleSelection;
		}

		public static SelectObjectParametersDto Create(Interop.Adsi.IAdmSelectObjectParameters parameters, bool valueRefsAllowed, IAdmServiceContext context)
		{
			if (parameters == null)
			{
				throw new ArgumentNullException(nameof(parameters));
			}
			DirectoryObjectReferenceDto baseObject = null;
			if (parameters.BaseObject != null)
			{
				// A null result from ToDto just leaves BaseObject null rather than failing the
				// whole conversion.
				baseObject = parameters.BaseObject.ToDto(valueRefsAllowed);
			}
			// The criteria are cast to the concrete Criteria class before conversion, so any other
			// non-null implementation returned by GetCriteria throws InvalidCastException.
			var criteria = (Daldalio.Adaxes.Directory.Criteria.Criteria)parameters.GetCriteria();
			// DirectChildrenOnly is true only for a one-level scope; a subtree scope gives false.
			return new SelectObjectParametersDto(
				baseObject,
				criteria.ToDto(),
				parameters.Scope == Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL,
				parameters.AllowMultipleSelection
			);
		}
	}
}
