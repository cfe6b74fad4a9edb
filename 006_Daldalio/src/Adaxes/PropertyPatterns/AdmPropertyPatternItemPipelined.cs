/*
 * COM-visible pipelined form of a property pattern item. The pipelined container forwards calls to
 * its wrapped object, but each interface member here calls AdmPropertyPatternItemHelper with the
 * pipelined object itself. Attribute reads and writes therefore go through this wrapper's own IADs
 * rather than through the wrapped AdmPropertyPatternItem. Storage rules, defaults and error
 * handling match the non-pipelined class because both use the same helper.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PropertyPatterns
{
	[ComVisible(true)]
	public class AdmPropertyPatternItemPipelined : AdmContainerPipelined, IAdmPropertyPatternItem
	{
		public AdmPropertyPatternItemPipelined(AdmPropertyPatternItem nonPipelinedObject)
			: base(nonPipelinedObject)
		{ }

		#region IAdmPropertyPatternItem Members

		public string PropertyName
		{
			get { return AdmPropertyPatternItemHelper.GetPropertyName(this); }
			set { AdmPropertyPatternItemHelper.SetPropertyName(this, value); }
		}

		public object DefaultValue
		{
			// Uses the same serialization as the non-pipelined class: empty values clear both
			// default-value attributes, and unsupported types throw.
			get { return AdmPropertyPatternItemHelper.GetDefaultValue(this); }
			set { AdmPropertyPatternItemHelper.SetDefaultValue(this, value); }
		}

		public bool GenerateDefaultValueDuringEditing
		{
			get { return AdmPropertyPatternItemHelper.GetGenerateDefaultValueDuringEditing(this); }
			set { AdmPropertyPatternItemHelper.SetGenerateDefaultValueDuringEditing(this, value); }
		}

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

		public IAdmPropertyPatternConstraints GetConstraints()
		{
			// The constraint set is initialised with this wrapper, since the helper casts the
			// passed object to IAdmPropertyPatternItem, which this class implements.
			return AdmPropertyPatternItemHelper.GetConstraints(this);
		}

		public void SetConstraints(IAdmPropertyPatternConstraints constraints)
		{
			AdmPropertyPatternItemHelper.SetConstraints(this, constraints);
		}

		#endregion
	}
}
