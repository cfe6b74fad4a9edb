/*
 * Business-rule condition that compares how many days a user account has been inactive with a
 * threshold given in weeks. Test requires the command target to be an IADsUser and loads the
 * adm-InactivityDuration attribute into the property cache. It reads that attribute with 0 as the
 * fallback and applies PeriodOperator against PeriodValue times seven. The operator and period are
 * persisted as adm-PeriodOperator and adm-PeriodValue, take part in equality and hashing, and pick
 * the singular or plural description text.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Strings = Daldalio.Adaxes.Resources.Strings;
using ConditionNameTemplates = Daldalio.Adaxes.Resources.ConditionNameTemplates;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BusinessRules
{
	/// <summary>
	/// Checks how long the user account has been inactive.
	/// </summary>
	[Guid("FCF741C8-1E3F-4279-BAA0-79415080DF6A")]
	[DirectorySerializable]
	public class InactiveAccountCondition : ConditionBase, IAdmInactiveAccountCondition
	{
		#region Public constructors

		/// <summary>
		/// Creates new instance of the <see cref="InactiveAccountCondition"/>
		/// </summary>
		public InactiveAccountCondition()
		{
		}

		public InactiveAccountCondition(ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{
		}

		#endregion

		#region IADmInactiveAccountCondition members

		#region IADmInactiveAccountCondition properties

		/// <summary>
		/// Gets or sets the comparison operator for the inactivity period
		/// </summary>
		[DirectorySerializableMember("adm-PeriodOperator")]
		public ADM_PERIODCOMPARISONOPERATOR_ENUM PeriodOperator
		{
			get { return periodOperator; }
			set { periodOperator = value; }
		}

		/// <summary>
		/// Gets or sets the inactivity period, in weeks
		/// </summary>
		[DirectorySerializableMember("adm-PeriodValue")]
		public int PeriodValue
		{
			// Counted in weeks; Test converts it to days by multiplying by 7, so 3 becomes 21.
			get { return periodValue; }
			set { periodValue = value; }
		}

		#endregion
		#endregion

		public override string WhatIsChecked
		{
			get
			{
				return ConditionNameTemplates.InactiveAccountConditionWhatIsChecked;
			}
		}

		public override string GetDescription(string objectName)
		{
			// objectName is ignored here and in the XML variant; the text depends only on the
			// operator and the period.
			return GetDescriptionImpl(false);
		}

		public override string GetDescriptionXml(string objectName)
		{
			return GetDescriptionImpl(true);
		}

		public override bool Test(ICommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			if (command.TargetObject == null)
			{
				throw new ArgumentException(
					string.Format(CultureInfo.CurrentCulture,
					Strings.ErrorTestConditionTargetObjectIsNullTemplate,
					GetType().FullName));
			}

			// A target that is not a user throws InappropriateObjectTypeException rather than
			// evaluating to false.
			IADsUser user = command.TargetObject as IADsUser;

			if (user == null)
			{
				throw new InappropriateObjectTypeException(
					Strings.ErrorAccountStatusConditionTestCantCastToUser);
			}

			// The attribute is fetched into the property cache explicitly before it is read, so
			// the read below sees the value loaded for this call.
			user.GetInfoEx(new object[] { "adm-InactivityDuration" }, 0);

			// A missing value reads as 0 days. That satisfies LESSTHAN for any positive period and
			// satisfies MORETHAN only when PeriodValue is 0 or less.
			int durationInDays = AdsiHelper.GetAttributeValue<int>((IADsPropertyList)user,
				"adm-InactivityDuration", 0);

			switch (PeriodOperator)
			{
				case ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_LESSTHAN:
					// Strict bound: with PeriodValue 2 the limit is 14 days, so 13 days matches
					// and 14 does not.
					return durationInDays < PeriodValue * 7;

				case ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_MORETHAN:
					// Inclusive despite the name: with PeriodValue 2, exactly 14 days of
					// inactivity already matches.
					return durationInDays >= PeriodValue * 7;

				default:
					// Any other operator value makes the condition fail instead of throwing.
					return false;
			}
		}

		#region ComBase members

		protected override string[] GetInvolvedProperties()
		{
			return null;
		}

		#endregion

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			InactiveAccountCondition condition = obj as InactiveAccountCondition;

			if (condition == null)
			{
				return false;
			}

			return (base.Equals(obj))
				&& this.PeriodOperator == condition.PeriodOperator
				&& this.PeriodValue == condition.PeriodValue;
		}

		public override int GetHashCode()
		{
			// Mixes in the same operator and period that Equals compares, so equal conditions hash
			// alike.
			return base.GetHashCode()
				^ -936965893
				^ PeriodOperator.GetHashCode()
				^ PeriodValue.GetHashCode();
		}

		#region Private members

		private string GetDescriptionImpl(bool forXml)
		{
			string template;
			string descrTemplate;
			switch (this.periodOperator)
			{
				case ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_LESSTHAN:
					template = ConditionNameTemplates.InactiveAccountConditionLessThanWeekDescr;
					descrTemplate = ConditionNameTemplates.InactiveAccountConditionLessThanWeeksDescrTemplate;
					break;
				case ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_MORETHAN:
					template = ConditionNameTemplates.InactiveAccountConditionMoreThanWeekDescr;
					descrTemplate = ConditionNameTemplates.InactiveAccountConditionMoreThanWeeksDescrTemplate;
					break;
				default:
					// An unknown operator returns the not-available text for both plain and XML
					// output, without building an XML document.
					return Strings.NotAvailable;
			}

			string descr;
			// Exactly one uses the fixed singular phrase; any other value, including 0 or a
			// negative number, is formatted into the plural template.
			if (this.periodValue == 1)
			{
				descr = template;
			}
			else
			{
				descr = string.Format(CultureInfo.CurrentCulture,
					descrTemplate, this.periodValue);
			}

			if (forXml)
			{
				// The text is wrapped into the document as it is, with no separate element
				// encoding.
				descr = FormattedMessageXml.BuildDocument(descr);
			}

			return descr;
		}

		private ADM_PERIODCOMPARISONOPERATOR_ENUM periodOperator;
		private int periodValue;

		#endregion
	}
}
