/*
 * Represents one property rule inside a pattern, and is registered for two directory object
 * classes. Every property and the constraint get/set pair delegate to AdmPropertyPatternItemHelper
 * with this object, so reads and writes go to its attributes. AdmPropertyPatternItemPipelined
 * calls the same helper, so both forms share one set of storage rules.
 */
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.PropertyPatterns
{
	[DirectoryObjectType("adm-PropertyPatternItem")]
	[DirectoryObjectType("adm-MailboxStoragePropertyPatterntItem")]
	public class AdmPropertyPatternItem : AdmContainer, IAdmPropertyPatternItem
	{
		public AdmPropertyPatternItem()
		{
		}

		public AdmPropertyPatternItem(AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry)
		{
		}

		#region IAdmPropertyPatternItem Members

		public string PropertyName
		{
			get { return AdmPropertyPatternItemHelper.GetPropertyName(this); }
			set { AdmPropertyPatternItemHelper.SetPropertyName(this, value); }
		}

		/// <summary>
		/// Rebuilt on each read from a stored type code and a serialized string; setting a value of
		/// an unsupported type throws instead of storing it.
		/// </summary>
		public object DefaultValue
		{
			get { return AdmPropertyPatternItemHelper.GetDefaultValue(this); }
			set { AdmPropertyPatternItemHelper.SetDefaultValue(this, value); }
		}

		public bool GenerateDefaultValueDuringEditing
		{
			get { return AdmPropertyPatternItemHelper.GetGenerateDefaultValueDuringEditing(this); }
			set { AdmPropertyPatternItemHelper.SetGenerateDefaultValueDuringEditing(this, value); }
		}

		/// <summary>
		/// Unlike the editing flag, reading this one returns true on the COM error that the helper
		/// maps to a missing attribute.
		/// </summary>
		public bool GenerateDefaultValueDuringCreating
		{
			get { return AdmPropertyPatternItemHelper.GetGenerateDefaultValueDuringCreating(this); }
			set { AdmPropertyPatternItemHelper.SetGenerateDefaultValueDuringCreating(this, value); }
		}

		public bool IsPropertyRequired
		{
			get { return AdmPropertyPatternItemHelper.GetIsPropertyRequired(this); }
			set { AdmPropertyPatternItemHelper.SetIsPropertyRequired(this, value); }
		}

		/// <summary>
		/// Hint and CustomHelpText read as an empty string when unset, and writing null or empty
		/// clears the attribute.
		/// </summary>
		public string Hint
		{
			get { return AdmPropertyPatternItemHelper.GetHint(this); }
			set { AdmPropertyPatternItemHelper.SetHint(this, value); }
		}

		public ADM_PROPERTYPATTERNINFOMODE_ENUM PropertyInfoMode
		{
			get { return AdmPropertyPatternItemHelper.GetPropertyInfoMode(this); }
			set { AdmPropertyPatternItemHelper.SetPropertyInfoMode(this, value); }
		}

		public string CustomHelpText
		{
			get { return AdmPropertyPatternItemHelper.GetCustomHelpText(this); }
			set { AdmPropertyPatternItemHelper.SetCustomHelpText(this, value); }
		}

		/// <summary>
		/// Each call deserializes a fresh set from the stored XML and initialises it with this
		/// item; passing null to SetConstraints clears the stored set.
		/// </summary>
		public IAdmPropertyPatternConstraints GetConstraints()
		{
			return AdmPropertyPatternItemHelper.GetConstraints(this);
		}

		public void SetConstraints(IAdmPropertyPatternConstraints constraints)
		{
			AdmPropertyPatternItemHelper.SetConstraints(this, constraints);
		}

		#endregion

		#region AdmObject Overrides

		static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(
			typeof(AdmPropertyPatternItemPipelined),
			typeof(IAdmPropertyPatternItem));

		public override AdmObjectTypeInfo ObjectTypeInfo
		{
			get { return objectTypeInfo; }
		}

		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			return new AdmPropertyPatternItemPipelined(this);
		}

		#endregion
	}
}
