/*
 * Condition that checks whether the user who issued the command, taken from the client context's
 * access token, is or is not in a business unit. BusinessUnitMembershipConditionBase performs the
 * membership check and provides the unit and operator names. This class supplies the object to
 * check, the label and the description wording.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.BusinessUnits;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BusinessRules
{
	[
	ComVisible(true),
	Guid("368A99A7-E451-41a2-9F43-3918588D34D5"),
	DirectorySerializable()
	]
	public class TrusteeBusinessUnitCondition : BusinessUnitMembershipConditionBase, IAdmTrusteeBusinessUnitCondition
	{
		public TrusteeBusinessUnitCondition(): base()
		{
		}

		public TrusteeBusinessUnitCondition(ClientContext clientContext, bool pipelined):
			base(clientContext, pipelined)
		{
		}

		public TrusteeBusinessUnitCondition(
			IAdmBusinessUnit businessUnit,
			ADM_ISOPERATOR_ENUM isOperator,
			ClientContext clientContext,
			bool pipelined):
				base(businessUnit, isOperator, clientContext, pipelined)
		{
		}

		// IAdmCondition
		public override string WhatIsChecked
		{
			get {return Resources.ConditionNameTemplates.TrusteeBusinessUnitConditionWhatIsChecked;}
		}

				// BusinessUnitMembershipConditionBase
		protected override string GetDescriptionImpl(string objectName, bool forXml)
		{
			// An empty unit name is replaced by the enclosed not-available text, so the
			// description always contains a unit part.
			string unitName = GetBusinessUnitName(forXml); 
			if (string.IsNullOrEmpty(unitName))
			{
				unitName = FormattedMessageUtils.EncloseObjectName(Resources.Strings.NotAvailable, forXml);
			}
			string opName = GetOperatorName(forXml); 

			// The template receives the operator first and the unit second; objectName does not
			// appear in the text.
			return string.Format(CultureInfo.CurrentCulture,
				Resources.ConditionNameTemplates.TrusteeBusinessUnitConditionDescriptionTemplate,
				opName, unitName);
		}

		// BusinessUnitMembershipConditionBase
		protected override IAdmTop GetObjectToCheckMembership(ICommand command)
		{
			if (command == null)
			{
				return null;
			}
			// The checked object is the requesting user from the access token, not the command's
			// target object.
			return command.ClientContext.AccessToken.GetUser();
		}

		public override bool Equals(object obj)
		{
			// Only another TrusteeBusinessUnitCondition can be equal, even when another subclass
			// has the same unit and operator.
			if(!(obj is TrusteeBusinessUnitCondition))
			{
				return false;
			}
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
