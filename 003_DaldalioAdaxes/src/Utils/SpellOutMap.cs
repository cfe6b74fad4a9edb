using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Models.Utils;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Contains information about letter pronunciation for different languages.
	/// </summary>
	[XmlRoot("spellOutDictionary", Namespace = "http://daldalio.com/2010/Adaxes/spellOutDictionary")]
	[Guid("E1F02814-C970-498B-83F8-12109DD1A6CF")]
	[ComVisible(true)]
	[Serializable]
	public class SpellOutMap : IAdmSpellOutMap, IXmlSerializable, ISpellOutMap, IEquatable<SpellOutMap>, ICloneable
	{
		#region Fields

		private const string defaultLanguage = "en";

		private const string elementDictionary = "dictionary";
		private const string elementItem = "item";
		private const string namespaceXml = "xml";
		private const string attributeLang = "lang";
		private const string attributeChar = "char";
		private const string attributeWord = "word";

		private Dictionary<string, CharToWordMap> maps =
			new Dictionary<string, CharToWordMap>(StringComparer.OrdinalIgnoreCase);

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Creates instance of the class. 
		/// </summary>
		internal SpellOutMap()
		{
		}

		#endregion Constructors

		#region Public methods

		/// <inheritdoc/>
		public string GetWordForChar(string chArg)
		{
			if (chArg == null)
			{
				throw new ArgumentNullException(nameof(chArg));
			}

			if (chArg.Length == 0)
			{
				throw new ArgumentException(Strings.ErrorParamStringCannotBeEmpty, nameof(chArg));
			}

			char ch = chArg[0];
			return GetWordForChar(ch);
		}

		#region IXmlSerializable implementation

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException(nameof(reader));
			}

			if (reader.NodeType != XmlNodeType.Element)
			{
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, nameof(reader));
			}

			maps.Clear();

			reader.Read();
			// Each dictionary element is read in turn; a later element with the same xml:lang
			// replaces an earlier one.
			while (reader.NodeType == XmlNodeType.Element && reader.LocalName == elementDictionary)
			{
				string lang = reader.XmlLang;
				bool isEmptyDictionary = reader.IsEmptyElement;

				CharToWordMap charToWordMap = new CharToWordMap();

				reader.Read();
				while (reader.NodeType == XmlNodeType.Element && reader.LocalName == elementItem)
				{
					string ch = XmlSerializationHelper.ReadStringAttribute(
						reader, attributeChar, null, true);
					string word = XmlSerializationHelper.ReadStringAttribute(
						reader, attributeWord, null, true);

					// Only the first character of the char attribute is used, and an empty
					// attribute is skipped.
					if (ch.Length > 0)
					{
						charToWordMap.SetWordForChar(ch[0], word);
					}

					reader.Read();
				}

				if (maps.ContainsKey(lang))
				{
					maps.Remove(lang);
				}

				maps[lang] = charToWordMap;

				// Consumes the end tag of the dictionary element so the outer loop starts at the
				// next sibling.
				if (!isEmptyDictionary)
				{
					reader.ReadEndElement();
				}
			}
		}

		public void WriteXml(XmlWriter writer)
		{
			ExceptionHelper.ThrowIfNull(writer, nameof(writer));

			foreach (var map in maps)
			{
				// The namespace written here differs from the XmlRoot namespace; ReadXml matches
				// only local names, so either is read back.
				writer.WriteStartElement(elementDictionary, "http://daldalio.com/adaxes");
				writer.WriteAttributeString(namespaceXml, attributeLang, null, map.Key);

				foreach (var pair in map.Value.Dictionary)
				{
					writer.WriteStartElement(elementItem, "http://daldalio.com/adaxes");
					writer.WriteAttributeString(attributeChar, null, pair.Key.ToString());
					writer.WriteAttributeString(attributeWord, null, pair.Value);
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}
		}

		#endregion IXmlSerializable implementation

		/// <summary>
		/// Gets the word that corresponds to an equivalent for this character in the current user interface language.
		/// </summary>
		/// <param name="chArg">The character to lookup a word for.</param>
		/// <returns>The word that corresponds to an equivalent for a provided character.</returns>
		public string GetWordForChar(char chArg)
		{
			string word = GetWord(chArg);
			if (string.IsNullOrEmpty(word))
			{
				return string.Empty;
			}

			if (!char.IsLetter(chArg))
			{
				return word;
			}

			bool isUpper = char.IsUpper(chArg);

			// Case is taken from the requested character, not from the stored word, since keys are
			// stored lowercased.
			word = isUpper
				? word.ToUpper(CultureInfo.CurrentUICulture)
				: word.ToLower(CultureInfo.CurrentUICulture);

			return isUpper
				? string.Format(CultureInfo.CurrentCulture, "{0} {1}", word, Strings.SpellOutUppercase)
				: word;
		}

		/// <summary>
		/// Gets collection of the mapped chars and spell-outs with handling of cultures.
		/// </summary>
		/// <returns>Returns collection of chars-word pairs.</returns>
		public IDictionary<char, string> GetAll()
		{
			Dictionary<char, string> dict = new Dictionary<char, string>();

			string preferredLanguage = GetPreferredLanguage();
			CharToWordMap preferredDict;
			// The preferred language's words win; other languages only fill characters it lacks.
			if (maps.TryGetValue(preferredLanguage, out preferredDict))
			{
				preferredDict.CopyAllMissing(dict);
			}

			foreach (KeyValuePair<string, CharToWordMap> lang in maps)
			{
				if (!StringComparer.OrdinalIgnoreCase.Equals(lang.Key, preferredLanguage))
				{
					lang.Value.CopyAllMissing(dict);
				}
			}

			return dict;
		}

		/// <summary>
		/// Determines whether the specified <see cref="SpellOutMap"/> object is equal to the current object.
		/// </summary>
		/// <param name="other">The <see cref="SpellOutMap"/> value to compare with this one.</param>
		/// <returns><c>true</c> if two objects are equal; <c>false</c> - otherwise.</returns>
		public bool Equals(SpellOutMap other)
		{
			if (other == null)
			{
				return false;
			}

			if (maps.Count != other.maps.Count)
			{
				return false;
			}

			foreach (var pair in maps)
			{
				if (!other.maps.ContainsKey(pair.Key))
				{
					return false;
				}

				CharToWordMap map1 = pair.Value;
				CharToWordMap map2 = other.maps[pair.Key];

				// Words are compared case-insensitively; language keys already compare
				// case-insensitively through the map's comparer.
				bool isEqualDicts = map1.Dictionary.Keys.Count == map2.Dictionary.Keys.Count
					&& map1.Dictionary.Keys.All(
						k =>
							map2.Dictionary.ContainsKey(k) &&
							StringComparer.OrdinalIgnoreCase.Equals(map1.Dictionary[k], map2.Dictionary[k]));

				if (!isEqualDicts)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Creates a new object that is a clone of the current instance.
		/// </summary>
		/// <returns>A new object that is a clone of this instance.</returns>
		public object Clone()
		{
			SpellOutMap clone = new SpellOutMap();

			foreach (var pair in maps)
			{
				clone.maps.Add(
					pair.Key,
					new CharToWordMap()
					{
						Dictionary = new Dictionary<char, string>(pair.Value.Dictionary)
					});
			}

			return clone;
		}

		/// <summary>
		/// Determines whether the specified <see cref="System.Object"/> object is equal to the current object.
		/// </summary>
		/// <param name="obj">The <see cref="System.Object"/> value to compare with this one.</param>
		/// <returns><c>true</c> if two objects are equal; <c>false</c> - otherwise.</returns>
		public override bool Equals(object obj)
		{
			SpellOutMap map = obj as SpellOutMap;

			return map != null && Equals(map);
		}

		/// <summary>
		/// Returns a hash code for the current instance.
		/// </summary>
		/// <returns>Hash code.</returns>
		public override int GetHashCode()
		{
			// Uses the reference hash of the inner dictionary, so two maps that are Equal can
			// still return different hash codes.
			return maps.GetHashCode();
		}

		#endregion Public methods

		#region Public/internal static members

		/// <summary>
		/// Loads <see cref="SpellOutMap"/> from the specified stream. 
		/// </summary>
		/// <param name="stream">A <see cref="Stream"/> containing xml to deserialize.</param>
		/// <returns>Object of loaded class or default object <see cref="SpellOutMap"/>.</returns>
		/// <remarks>
		/// Returns the default object if the stream is missing or deserialization has failed.
		/// </remarks>
		public static SpellOutMap LoadDefault(Stream stream)
		{
			if (stream == null)
			{
				return new SpellOutMap();
			}

			try
			{
				XmlSerializer ser = new XmlSerializer(typeof(SpellOutMap));
				XmlReaderSettings settings = new XmlReaderSettings()
				{
					ValidationType = ValidationType.None,
					ValidationFlags = XmlSchemaValidationFlags.None,
					IgnoreComments = true,
					IgnoreWhitespace = true,
					CheckCharacters = false,
					IgnoreProcessingInstructions = true
				};

				using (XmlReader reader = XmlReader.Create(stream, settings))
				{
					return (SpellOutMap)ser.Deserialize(reader);
				}
			}
			catch (Exception)
			{
				return new SpellOutMap();
			}
		}

		/// <summary>
		/// Serializes current instance of <see cref="SpellOutMap"/> to xml.
		/// </summary>
		/// <returns>Xml document contains all information about <see cref="SpellOutMap"/>.</returns>
		public string ToXml()
		{
			return XmlSerializationHelper.SerializeObjectByXmlSerializer(this, true, true);
		}

		/// <summary>
		/// Deserializes an instance of <see cref="SpellOutMap"/> from Xml data.
		/// </summary>
		/// <param name="xml">A Xml document used to create <see cref="SpellOutMap"/> instance.</param>
		/// <returns>An instance of <see cref="SpellOutMap"/>.</returns>
		public static SpellOutMap FromXml(string xml)
		{
			return XmlSerializationHelper.DeserializeObjectByXmlSerializer<SpellOutMap>(xml);
		}

		/// <summary>
		/// Creates <see cref="SpellOutDictionaryDto"/> DTO object that contains all information from the current <see cref="SpellOutMap"/> instance.
		/// </summary>
		/// <returns>An instance of <see cref="SpellOutDictionaryDto"/>.</returns>
		public SpellOutDictionaryDto ToDto()
		{
			SpellOutDictionaryDto dto = new SpellOutDictionaryDto();

			foreach (var pair in maps)
			{
				dto[pair.Key] = new Dictionary<char, string>(pair.Value.Dictionary);
			}

			return dto;
		}

		/// <summary>
		/// Creates <see cref="SpellOutMap"/> instance from <see cref="SpellOutDictionaryDto"/>.
		/// </summary>
		/// <returns>An instance of <see cref="SpellOutMap"/>.</returns>
		public static SpellOutMap FromDto(SpellOutDictionaryDto dto)
		{
			if (dto == null)
			{
				throw new ArgumentNullException(nameof(dto));
			}

			SpellOutMap map = new SpellOutMap();

			foreach (var pair in dto)
			{
				CharToWordMap charToWordMap = new CharToWordMap();

				foreach (var pair2 in pair.Value)
				{
					charToWordMap.SetWordForChar(pair2.Key, pair2.Value);
				}

				map.maps[pair.Key] = charToWordMap;
			}

			return map;
		}
		#endregion Public/internal static members

		#region Internal methods

		internal string GetWord(char ch)
		{
			string preferredLanguage = GetPreferredLanguage();
			if (maps.ContainsKey(preferredLanguage))
			{
				string word = maps[preferredLanguage].GetWord(ch);
				if (!string.IsNullOrEmpty(word))
				{
					return word;
				}
			}

			// Fallback searches every language, including the preferred one again, in dictionary
			// enumeration order.
			foreach (CharToWordMap lang in maps.Values)
			{
				string word = lang.GetWord(ch);
				if (!string.IsNullOrEmpty(word))
				{
					return word;
				}
			}

			return string.Empty;
		}

		internal void AddWords(CultureInfo culture, IDictionary<char, string> map)
		{
			string lang = ToLanguage(culture);

			CharToWordMap charToWordMap;
			if (!maps.TryGetValue(lang, out charToWordMap))
			{
				charToWordMap = new CharToWordMap();
				maps.Add(lang, charToWordMap);
			}

			foreach (KeyValuePair<char, string> pair in map)
			{
				charToWordMap.SetWordForChar(pair.Key, pair.Value);
			}
		}

		#endregion Internal methods

		#region Private methods

		private string GetPreferredLanguage()
		{
			string lang = ToLanguage(CultureInfo.CurrentUICulture);
			// When the UI language has no dictionary, "en" is used; it too may be absent, in which
			// case callers fall back to any language.
			if (!maps.ContainsKey(lang))
			{
				lang = defaultLanguage;
			}

			return lang;
		}

		private static string ToLanguage(CultureInfo culture)
		{
			return culture.TwoLetterISOLanguageName;
		}

		#endregion Private methods

		#region Private nested types

		[Serializable]
		private class CharToWordMap
		{
			internal Dictionary<char, string> Dictionary = new Dictionary<char, string>();

			public CharToWordMap()
			{
			}

			public void SetWordForChar(char ch, string word)
			{
				// Keys are lowercased with the current UI culture, so the same map can key
				// characters differently under another culture.
				char lowerChar = char.ToLower(ch, CultureInfo.CurrentUICulture);
				this.Dictionary[lowerChar] = word;
			}

			public string GetWord(char ch)
			{
				char lowerChar = char.ToLower(ch, CultureInfo.CurrentUICulture);

				if (!Dictionary.ContainsKey(lowerChar))
				{
					return string.Empty;
				}

				return Dictionary[lowerChar];
			}

			public void CopyAllMissing(IDictionary<char, string> target)
			{
				foreach (KeyValuePair<char, string> pair in Dictionary)
				{
					if (!target.ContainsKey(pair.Key))
					{
						target.Add(pair.Key, pair.Value);
					}
				}
			}
		}

		#endregion Private nested types
	}
}
