/*
 * Describes a parameter whose value is a directory object. To the base parameter data it adds the
 * settings for selecting an object, whether an empty value is allowed, and a list of predefined
 * directory objects.
 */
using Daldalio.Adaxes.Web.Core.Common;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters
{
	public class ParameterADObjectInfo : ParameterInfo
	{
		public ParameterADObjectInfo(
			string id,
			string name,
			string displayName,
			object defaultValue,
			string hint,
			string helpText,
			SelectObjectParameters selectObjectParameters,
			bool allowEmptyValue,
			PredefinedDirectoryObject[] predefinedObjects)
			: base(id, name, displayName, defaultValue, hint, helpText)
		{
			this.selectObjectParameters = selectObjectParameters;
			this.allowEmptyValue = allowEmptyValue;
			// Null becomes an empty array, so PredefinedObjects is never null. A non-null array is
			// stored as passed, not copied, so the caller's later changes to it show through.
			this.predefinedObjects = predefinedObjects ?? new PredefinedDirectoryObject[0];
		}

		#region Properties

		/// <summary>
		/// Always ADObject for this class, whatever was passed to the constructor.
		/// </summary>
		public override ParameterType Type => ParameterType.ADObject;

		public SelectObjectParameters SelectObjectParameters
		{
			get
			{
				return selectObjectParameters;
			}
		}

		public bool AllowEmptyValue
		{
			get
			{
				return allowEmptyValue;
			}
		}

		public IReadOnlyList<PredefinedDirectoryObject> PredefinedObjects
		{
			get
			{
				return predefinedObjects;
			}
		}

		#endregion

		private readonly SelectObjectParameters selectObjectParameters;
		private readonly bool allowEmptyValue;
		private readonly PredefinedDirectoryObject[] predefinedObjects;
	}
}
