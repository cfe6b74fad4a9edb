/*
 * One search alphabet: a language name and its letters kept as a single string.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public class SearchAlphabetDto
	{
		public string Language { get; set; }
		public string Letters { get; set; }
	}
}
