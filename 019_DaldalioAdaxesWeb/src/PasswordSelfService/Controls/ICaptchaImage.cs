using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.PasswordSelfService.Controls
{
	/// <summary>
	/// Defines image control which can be captchafied.
	/// </summary>
	public interface ICaptchaImage : IImage
	{
		/// <summary>
		/// Checks if the given text correspond to image.
		/// </summary>
		bool IsTextValid(string text);
	}
}
