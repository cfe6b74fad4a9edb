/*
 * Decides whether the signed-in user is, or is not, a member of one referenced business unit, as a
 * sign-in redirection condition. The unit reference is kept as a serialized string in XML or set
 * from a DTO, and after loading it is handed to the deserialization context to be resolved.
 * IsConditionMet turns the reference into a path, binds the unit and asks it whether the user is a
 * member. Whenever the user, reference, path, binding or membership check is unavailable, the
 * result is true only for the IsNot operator.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions;

namespace Daldalio.Adaxes.Management.WebInterface.SignIn.RedirectionConditions
{
	public class BusinessUnitRedirectionCondition : RedirectionConditionBase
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
			// Converts any IAdmObjectReference to the concrete AdmObjectReference, which
			// BusinessUnitInternal and AfterDeserialization use directly.
			set
			{
				if (value == null)
				{
					businessUnit = null;
				}
				else
				{
					businessUnit = AdmObjectReference.ToAdmObjectReference(value);
				}
			}
		}

		[XmlAttribute("isOperator")]
		public int IsOperatorInternal
		{
			get { return (int)isOperator; }
			set { isOperator = (ADM_ISOPERATOR_ENUM)value; }
		}


		/// <summary>
		/// An empty string stands for no unit on both read and write, so a null reference
		/// round-trips through XML.
		/// </summary>
		[XmlElement("businessUnit", Namespace = "http://daldalio.com/adaxes")]
		public string BusinessUnitInternal
		{
			get
			{
				if (businessUnit == null)
					return string.Empty;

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

		public override RedirectionConditionType ConditionType
		{
			get { return RedirectionConditionType.BusinessUnitMember; }
		}

		internal override RedirectionConditionDtoBase ToDto()
		{
			return new BusinessUnitRedirectionConditionDto
			{
				Id = Id,
				Operator = IsOperator,
				BusinessUnit = BusinessUnit?.ToDto(),
			};
		}

		/// <summary>
		/// The cast throws InvalidCastException when the DTO is of another condition type.
		/// </summary>
		internal override void FromDto(RedirectionConditionDtoBase dto)
		{
			var source = (BusinessUnitRedirectionConditionDto)dto;

			IsOperator = source.Operator;
			var buObjRef = new AdmObjectReference();
			((IAdmObjectReference)buObjRef).FromDto(source.BusinessUnit);
			BusinessUnit = buObjRef;
		}

		internal override bool IsConditionMet(AccessToken accessToken)
		{
			if (accessToken == null)
				throw new ArgumentNullException(nameof(accessToken));

			IAdmObject userObj = accessToken.GetUser() as IAdmObject;
			// A user who cannot be shown to be in the unit counts as not in it, so only IsNot
			// passes.
			if (userObj == null)
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;

			if (businessUnit == null)
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;

			AdsPath buPath;
			try
			{
				buPath = AdmObjectReference.ToAdsPath(businessUnit);
			}
			catch (ArgumentException)
			{
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
			}

			try
			{
				// Binding failures raise COMException, and a bound object that is not a business
				// unit raises InvalidCastException; both are caught below with the same IsNot
				// fallback.
				IAdmBusinessUnit bu = (IAdmBusinessUnit)
					AdmObjectBinder.BindToObject(buPath, null, false);

				bool isMemberOfBU = bu.IsMember((IAdmTop)userObj);

				// Any operator other than Is is handled as IsNot here.
				if (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS)
					return isMemberOfBU;
				else
					return !isMemberOfBU;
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

		/// <summary>
		/// Runs the base step first, then queues the unit reference for resolution by the context.
		/// </summary>
		internal override void AfterDeserialization(IAfterDeserializationContext context)
		{
			base.AfterDeserialization(context);

			if (businessUnit != null)
				context.AddAdmObjectReferencesToResolve(businessUnit);
		}
	}
}
