using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Search;
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Search
{

	/// <summary>
	/// Represents a set of characters displayed on the Search page of Adaxes Web UI.
	/// </summary>
	public class SearchAlphabet
	{
		private readonly string language;
		private readonly string letters;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebUI.SearchAlphabet"/> class with
		/// the specified language id and alphabet letters.
		/// </summary>
		public SearchAlphabet(string language, string letters)
		{
			// Neither value is validated, so null or empty strings are stored as given.
			this.language = language;
			this.letters = letters;
		}

		/// <summary>
		/// adm must not be null; its properties are read before the public constructor runs.
		/// </summary>
		internal SearchAlphabet(IAdmWebUISearchAlphabet adm)
			: this(adm.Language, adm.Letters)
		{
		}

		/// <summary>
		/// Gets the language ID in the form of a locale identifier ("LCID") for this alphabet.
		/// </summary>
		public string Language
		{
			get { return this.language; }
		}

		/// <summary>
		/// Gets the letters included in this alphabet.
		/// </summary>
		public string Letters
		{
			get { return this.letters; }
		}
	}
}
