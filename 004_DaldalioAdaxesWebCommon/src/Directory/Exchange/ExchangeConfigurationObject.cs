/*
 * Models for Exchange configuration objects: a base class holding the DN, GUID, name and
 * organization common to every kind. Subclasses add the extra attributes of expansion servers and
 * UM mailbox policies.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
	public class ExchangeConfigurationObject
	{
		private string dn;
		/// <summary>
		/// Held as a string, unlike MailboxDatabase, which stores a Guid.
		/// </summary>
		private string guid;
		private string name;
		private string organization;

		public string DN
		{
			get
			{
				return dn;
			}
			set
			{
				dn = value;
			}
		}

		public string Guid
		{
			get
			{
				return guid;
			}
			set
			{
				guid = value;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public string Organization
		{
			get
			{
				return organization;
			}
			set
			{
				organization = value;
			}
		}
	}

	public class ExpansionServer : ExchangeConfigurationObject
	{
		/// <summary>
		/// Filled from the serialNumber attribute.
		/// </summary>
		private string version;

		public string Version
		{
			get
			{
				return version;
			}
			set
			{
				version = value;
			}
		}
	}	

	public class UmMailboxPolicy : ExchangeConfigurationObject
	{
		/// <summary>
		/// Holds the object name taken from the policy's dial plan link DN, not the DN itself.
		/// </summary>
		private string associatedDialPlan;
		/// <summary>
		/// Raw integer read from msExchUMDialPlanURIType; no mapping to names is applied here.
		/// </summary>
		private int dialPlanType;
		private int extNumberDigits;
		private int minPinLength;
		
		public string AssociatedDialPlan
		{
			get
			{
				return associatedDialPlan;
			}
			set
			{
				associatedDialPlan = value;
			}
		}

		public int DialPlanType
		{
			get
			{
				return dialPlanType;
			}
			set
			{
				dialPlanType = value;
			}
		}

		public int ExtNumberDigits
		{
			get
			{
				return extNumberDigits;
			}
			set
			{
				extNumberDigits = value;
			}
		}

		public int MinPinLength
		{
			get
			{
				return minPinLength;
			}
			set
			{
				minPinLength = value;
			}
		}
	}
}
