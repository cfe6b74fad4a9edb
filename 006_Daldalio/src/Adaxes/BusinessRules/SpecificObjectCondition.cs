/*
 * COM-visible, directory-serializable condition that checks whether the command's target object
 * is, or is not, one specific directory object. SpecificObjectConditionBase holds the operator,
 * resolves and binds the object to compare, and decides the result. This class only chooses which
 * object from the command is checked and supplies the localized label and description wording.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.BusinessRules
{
	[
	ComVisible(true),
	Guid("461A2143-C2DA-4728-A687-18B7168F6EE0"),
	DirectorySerializable()
	]
	public class SpecificObjectCondition : SpecificObjectConditionBase, IAdmSpecificObjectCondition
	{
		public SpecificObjectCondition(): base()
		{
		}

		public SpecificObjectCondition(ClientContext clientContext, bool pipelined):
			base(clientContext, pipelined)
		{
		}

		public SpecificObjectCondition(
			IAdmObjectReference objectToCompare,
			Interop.Adsi.BusinessRules.ADM_ISOPERATOR_ENUM isOperator,
			ClientContext clientContext,
			bool pipelined):
				base(objectToCompare, isOperator, clientContext, pipelined)
		{
		}

		// IAdmCondition
		public override string WhatIsChecked
		{
			get {return Resources.ConditionNameTemplates.SpecificObjectConditionWhatIsChecked;}
		}

		// SpecificObjectConditionBase
		protected override string GetDescriptionImpl(
			string targetObjectName, string objectToCompareName, string operatorName, bool forXml)
		{
			// The template receives the target name, then the operator, then the compared object,
			// which differs from the order of the method's parameters.
			return string.Format(
				CultureInfo.CurrentCulture,
				Resources.ConditionNameTemplates.SpecificObjectConditionDescriptionTemplate,
				targetObjectName, operatorName, objectToCompareName);
		}

		// SpecificObjectConditionBase
		protected override IAdmTop GetObjectToCheck(ICommand command)
		{
			// Returns null instead of throwing; Test in the base class has already rejected a null
			// command before it calls this.
			if (command == null)
			{
				return null;
			}
			return command.TargetObject;
		}

		public override bool Equals(object obj)
		{
			// Only another SpecificObjectCondition can be equal, so a different subclass of the
			// base with the same operator and object never matches.
			if(!(obj is SpecificObjectCondition))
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
