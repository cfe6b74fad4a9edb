/*
 * Hands out new WebClientImpl instances behind IWebClient, with one shared factory exposed as
 * Instance.
 */
namespace Daldalio.Adaxes.Utils
{
	internal class WebClientFactory : IWebClientFactory
	{
		private static readonly WebClientFactory instance = new();

		public WebClientFactory()
		{
		}

		public IWebClient Create()
		{
			return new WebClientImpl();
		}

		public static WebClientFactory Instance => instance;
	}
}
