using Daldalio.Adaxes.Web.Core.AccessControl.Auth.Dto;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api
{
	/// <summary>
	/// Auth session response model
	/// </summary>
	public class AuthSessionResponse
	{
		/// <summary>
		/// Depending on the operation performed, should be:
		///		null,
		///		a result string,
		///		an AuthTicketDto or
		///		an auth ticket id string
		/// </summary>
		public object Result { get; set; }
		/// <summary>
		/// Authentication error, if any
		/// </summary>
		public AuthErrorDto Error { get; set; }
		
		/// <summary>
		/// Default constructor
		/// </summary>
		public AuthSessionResponse()
		{
			
		}

		/// <summary>
		/// Constructor, the instance will be marked as success
		/// </summary>
		/// <param name="result">Result object</param>
		public AuthSessionResponse(object result) =>
			Result = result;

		/// <summary>
		/// Constructor, the instance will contain the specified error
		/// </summary>
		/// <param name="error">Authentication error</param>
		public AuthSessionResponse(AuthErrorDto error) =>
			Error = error;
	}
}
