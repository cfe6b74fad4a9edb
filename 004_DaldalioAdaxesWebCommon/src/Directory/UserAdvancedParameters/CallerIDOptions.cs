/*
 * Immutable pair of a flag for verifying the caller ID and the caller ID string, both stored as
 * given.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.UserAdvancedParameters
{
	public class CallerIdOptions
	{
		private bool verifyCallerId;
		private string callerId;

		public CallerIdOptions( bool verifyCallerId, string callerId )
		{
			this.verifyCallerId = verifyCallerId;
			this.callerId = callerId;
		}

		public bool VerifyCallerId
		{
			get
			{
				return this.verifyCallerId;
			}
		}

		public string CallerId
		{
			get
			{
				return this.callerId;
			}
		}
	}
}
