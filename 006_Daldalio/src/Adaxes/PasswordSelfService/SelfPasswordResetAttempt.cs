/*
 * Records one self-service password reset attempt: when it happened, the policy and host details,
 * and whether it succeeded. Fields are set only in the constructor, and two attempts compare equal
 * when all four values match. The attempt round-trips through XML via
 * SelfPasswordResetAttemptElement, which writes the date as UTC and converts it back to local time
 * on reading.
 */
using System;

using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PasswordSelfService
{
	internal class SelfPasswordResetAttempt
	{
		private DateTime eventDate;
		private readonly PssReportPolicyInfo policyInfo;
		private readonly PssReportHostInfo hostInfo;
		private readonly bool successful;

		public SelfPasswordResetAttempt(DateTime eventDate, PssReportPolicyInfo policyInfo, PssReportHostInfo hostInfo, bool successful)
		{
			this.eventDate = eventDate;
			this.policyInfo = policyInfo;
			this.hostInfo = hostInfo;
			this.successful = successful;
		}

		#region Overrides

		public override bool Equals(object obj)
		{
			if(obj == null)
				return false;
			if(object.ReferenceEquals(this, obj))
				return true;

			SelfPasswordResetAttempt tmp = obj as SelfPasswordResetAttempt;
			if(tmp == null)
				return false;

			// The static object.Equals treats two nulls as equal and otherwise defers to the
			// policy and host types' own Equals.
			return eventDate.Equals(tmp.eventDate)
				&& Equals(policyInfo, tmp.policyInfo)
				&& Equals(hostInfo, tmp.hostInfo)
				&& successful.Equals(tmp.successful);
		}

		public override int GetHashCode()
		{
			// The field hashes are XORed with a fixed seed. Attempts that are equal under Equals
			// hash alike as long as the policy and host types hash consistently with their own
			// Equals.
			return (-264961642)
				^ eventDate.GetHashCode()
				^ policyInfo.GetHashCode()
				^ hostInfo.GetHashCode()
				^ successful.GetHashCode();
		}

		#endregion


		#region Properties

		public DateTime EventDate
		{
			get
			{
				return eventDate;
			}
		}

		public PssReportPolicyInfo PolicyInfo
		{
			get
			{
				return policyInfo;
			}
		}

		public PssReportHostInfo HostInfo
		{
			get
			{
				return hostInfo;
			}
		}

		public bool Successful
		{
			get
			{
				return successful;
			}
		}

		#endregion


		#region Serialization

		public string ToXml()
		{
			return XmlSerializationHelper.SerializeObjectByXmlSerializer(new SelfPasswordResetAttemptElement(this), false, false);
		}

		/// <summary>
		/// ToResetAttempt on the deserialized element rebuilds the attempt, so EventDate comes back
		/// in local time.
		/// </summary>
		public static SelfPasswordResetAttempt CreateFromXml(string xmlDocument)
		{
			return XmlSerializationHelper.DeserializeObjectByXmlSerializer<SelfPasswordResetAttemptElement>(xmlDocument)
				.ToResetAttempt();
		}

		#endregion
	}
}
