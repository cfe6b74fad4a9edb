/*
 * Model for an Exchange UM dial plan, filled from the numbering-plan digit count and phone context
 * attributes.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
	public class DialPlan : ExchangeConfigurationObject
	{
		private int digits;
		private string phoneContext;

		public int Digits
		{
			get
			{
				return digits;
			}
			set
			{
				digits = value;
			}
		}

		public string PhoneContext
		{
			get
			{
				return phoneContext;
			}
			set
			{
				phoneContext = value;
			}
		}
	}
}
