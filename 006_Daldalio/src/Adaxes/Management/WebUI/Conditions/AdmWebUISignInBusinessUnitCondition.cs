/*
 * Decides whether the signed-in user is, or is not, a member of a referenced business unit; the
 * operator chooses which result passes. The reference is held as an AdmObjectReference. Before
 * serialization it is prepared for storage. After deserialization it is converted for the
 * business-unit object class and container, then queued with the context for resolution.
 * BusinessUnitInternal carries the serialized text between these two steps.
 */
using Daldalio.Adaxes.Management.WebInterface;
using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;

namespace Daldalio.Adaxes.Management.WebUI.Conditions
{
	public class AdmWebUISignInBusinessUnitCondition : AdmWebUISignInCondition, IAdmWebUISignInBusinessUnitCondition
	{
		private ADM_ISOPERATOR_ENUM isOperator;
		private AdmObjectReference businessUnit;

		[XmlIgnore]
		public ADM_ISOPERATOR_ENUM IsOperator
		{
			get { return isOperator; }
			set { isOperator = value; }
		}


		[XmlIgnore]
		public IAdmObjectReference BusinessUnit
		{
			get { return businessUnit; }
			// Converts any reference implementation to the concrete type the field stores.
			set
			{
				if (value == null)
				{
					businessUnit = null;
					return;
				}
				businessUnit = AdmObjectReference.ToAdmObjectReference(value);
			}
		}


		internal override void BeforeSerialization(IBeforeSerializationContext context)
		{
			base.BeforeSerialization(context);
			if (this.businessUnit != null)
			{
				this.businessUnit = AdmWebUIConfigurationSettingsContainer.PrepareConfigObjectReferenceToSerialization(this.businessUnit);
			}
		}

		internal override void AfterDeserialization(IAfterDeserializationContext context)
		{
			base.AfterDeserialization(context);
			if (this.businessUnit != null)
			{
				this.businessUnit = AdmWebUIConfigurationSettingsContainer.ConvertConfigObjectReferenceAfterSerialization(this.businessUnit, "adm-BusinessUnit", "BusinessUnits");
				context.AddAdmObjectReferencesToResolve(this.businessUnit);
			}
		}


		public override Interop.Adsi.Management.WebUI.Conditions.ADM_WEBUI_CONDITIONTYPE_ENUM ConditionType
		{
			get { return Interop.Adsi.Management.WebUI.Conditions.ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITION_BUSINESS_UNIT; }
		}


		internal override bool IsConditionMet(AccessToken accessToken)
		{
			if (accessToken == null)
			{
				throw new ArgumentNullException("accessToken");
			}
			IAdmObject user = accessToken.GetUser();
			// Every case where membership cannot be established passes only for ISNOT. These are:
			// no user, no business unit, a reference that cannot become a path, a COM failure
			// while binding or checking, or a bound object that is not a business unit.
			if (user == null)
			{
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
			}
			if (businessUnit == null)
			{
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
			}
			AdsPath businessUnitPath;
			try
			{
				businessUnitPath = AdmObjectReference.ToAdsPath(businessUnit);
			}
			catch (ArgumentException)
			{
				return (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT);
			}
			try
			{
				// InvalidCastException arises here when the path binds to an object that is not a
				// business unit.
				IAdmBusinessUnit businessUnitObject = (IAdmBusinessUnit)AdmObjectBinder.BindToObject(businessUnitPath, null, false, null);
				bool isMember = businessUnitObject.IsMember(user);
				// IS returns membership as it is; any other operator returns its inverse.
				if (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS)
				{
					return isMember;
				}
				return !isMember;
			}
			catch (COMException)
			{
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
			}
			catch (InvalidCastException)
			{
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
			}
		}


		[XmlAttribute("isOperator")]
		public int IsOperatorInternal
		{
			get { return (int)isOperator; }
			set { isOperator = (ADM_ISOPERATOR_ENUM)value; }
		}


		/// <summary>
		/// A null reference is written as an empty string, and an empty string reads back as null,
		/// so an unset business unit survives a round trip.
		/// </summary>
		[XmlElement("businessUnit", Namespace = "http://daldalio.example/adaxes")]
		public string BusinessUnitInternal
		{
			get
			{
				if (businessUnit == null)
				{
					return string.Empty;
				}
				return businessUnit.Serialize();
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					businessUnit = null;
					return;
				}
				businessUnit = new AdmObjectReference(value);
			}
		}
	}
}
