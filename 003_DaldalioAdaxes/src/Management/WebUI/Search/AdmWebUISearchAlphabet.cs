/*
 * Pairs a language with a string of letters, both written by XmlSerializer as attributes; the
 * two-argument constructor just fills both fields.
 */
using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Search;


namespace Daldalio.Adaxes.Management.WebUI.Search
{
	[Serializable]
	public class AdmWebUISearchAlphabet : IAdmWebUISearchAlphabet
	{

		/// <summary>
		/// Parameterless constructor for XmlSerializer; it leaves both values null.
		/// </summary>
		public AdmWebUISearchAlphabet()
		{
		}

		public AdmWebUISearchAlphabet(string language, string letters)
		{
			this.language = language;
			this.letters = letters;
		}

		private string language;
		[XmlAttribute("language")]
		public string Language
		{
			get { return language; }
			set { language = value; }
		}

		private string letters;
		[XmlAttribute("letters")]
		public string Letters
		{
			get { return letters; }
			set { letters = value; }
		}
	}
}
