/*
 * Describes one rule for selecting a target Web interface at sign-in: a Web interface type, a set
 * of sign-in conditions and the logical operator that joins them. The type is converted to an ID
 * by the context in BeforeSerialization and back to a name in AfterDeserialization. Conditions are
 * serialized through holder objects and registered as a child container.
 */
using Daldalio.Adaxes.Management.WebInterface;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection;
using Daldalio.Adaxes.Management.WebUI.Base;
using Daldalio.Adaxes.Management.WebUI.Conditions;

namespace Daldalio.Adaxes.Management.WebUI.WebUISelection
{
	/// <exclude />
	public class AdmWebUISignInTargetWebUISelectionRule :
		AdmWebUIConfigurationSettingsContainer,
		IAdmWebUISignInTargetWebUISelectionRule
	{
		public AdmWebUISignInTargetWebUISelectionRule()
		{
		}

		private string webUIType;

		/// <exclude />
		[XmlAttribute("webUIType")]
		public string WebUIType
		{
			get { return this.webUIType; }
			set { this.webUIType = value; }
		}

		private ADM_LOGICALOPERATION_ENUM logicalOperator;

		/// <exclude />
		[XmlIgnore]
		public ADM_LOGICALOPERATION_ENUM LogicalOperator
		{
			get { return this.logicalOperator; }
			set { this.logicalOperator = value; }
		}

		private AdmWebUISignInConditionCollection conditions = new AdmWebUISignInConditionCollection();

		/// <exclude />
		[XmlIgnore]
		public IAdmWebUISignInConditionCollection Conditions
		{
			get { return this.conditions; }
		}

		/// <exclude />
		protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}

			base.AddChildContainers(children);

			children.Add(conditions);
		}

		/// <exclude />
		internal override void BeforeSerialization(IBeforeSerializationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			base.BeforeSerialization(context);

			// Overwrites the field in place, so after this call the object holds the ID rather
			// than the name.
			this.webUIType = context.ConvertToWebUITypeId(this.webUIType);
		}

		/// <exclude />
		internal override void AfterDeserialization(IAfterDeserializationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			base.AfterDeserialization(context);

			this.webUIType = context.ConvertToWebUITypeName(this.webUIType);
		}

		#region COM

		/// <exclude />
		[XmlAttribute("logicalOperator")]
		public int LogicalOperatorInternal
		{
			get { return (int)logicalOperator; }
			// The cast does not check that the number is a defined ADM_LOGICALOPERATION_ENUM
			// member.
			set { logicalOperator = (ADM_LOGICALOPERATION_ENUM)value; }
		}

		/// <exclude />
		[XmlArray("conditions", Namespace = AdaxesXml.NamespaceUri)]
		[XmlArrayItem("add")]
		public AdmWebUISignInConditionHolder[] ConditionsInternal
		{
			// The collection is converted to holders on each read and rebuilt from holders on
			// write, since the Conditions property itself is excluded from XML.
			get { return conditions.ToHolders(); }
			set { conditions.RestoreFromHolders(value); }
		}

		#endregion
	}
}
