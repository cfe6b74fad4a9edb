using System;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Search;

namespace Daldalio.Adaxes.Web.Common.Configuration.Search
{
	/// <summary>
	/// Represents the alphabet used in the "starts with" search operator of a specific language.
	/// </summary>
	[Serializable]
	public class SearchAlphabet
	{
		/// <summary>
		/// Both values come straight from the constructor and are not validated. Null is kept as
		/// null.
		/// </summary>
		private readonly string language;
		private readonly string letters;

		/// <summary>
		/// Initializes a new instance of the <see cref="SearchAlphabet"/> class.
		/// </summary>
		/// <param name="language">The language name.</param>
		/// <param name="letters">The letters used in the alphabet.</param>
		public SearchAlphabet(string language, string letters)
		{
			this.language = language;
			this.letters = letters;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SearchAlphabet"/> class.
		/// </summary>
		/// <param name="adm">The IAdmWebUISearchAlphabet instance.</param>
		internal SearchAlphabet(IAdmWebUISearchAlphabet adm)
			: this(adm.Language, adm.Letters)
		{
		}

		/// <summary>
		/// Gets the language name.
		/// </summary>
		/// <value>The language name.</value>
		public string Language
		{
			get { return language; }
		}

		/// <summary>
		/// Gets the letters used in the alphabet.
		/// </summary>
		/// <value>The letters used in the alphabet.</value>
		public string Letters
		{
			get { return letters; }
		}
	}
}
