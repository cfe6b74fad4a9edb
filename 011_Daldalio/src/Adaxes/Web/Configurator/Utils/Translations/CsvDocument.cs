/*
 * Converts translation items to and from CSV. Export writes a header row (Key, Translation,
 * Original text, Comment), then one row per item, comma-separated with CRLF line ends, and returns
 * the result as UTF-8 bytes. Import decodes UTF-8, drops a leading byte order mark and hands the
 * text to CsvParser. CsvParser reads the text three times: once to detect the delimiter, once to
 * map columns from the header, and once to read the rows. Each written row ends with a delimiter,
 * so reading it back yields an extra empty fifth field.
 */
using Daldalio.Adaxes.Models.Utils;
using Daldalio.Adaxes.Web.Configurator.Resources;
using Daldalio.Adaxes.Web.Core.Common.Errors;

using Microsoft.VisualBasic.FileIO;

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Daldalio.Adaxes.Web.Configurator.Utils.Translations;

public class CsvDocument
{
	private const string keyColumn = "Key";
	private const string valueColumn = "Translation";
	private const string defaultValueColumn = "Original text";
	private const string commentColumn = "Comment";
	private const string quoteStringSingle = @"""";
	/// <summary>
	/// A quote inside a quoted field is written doubled, following the usual CSV escaping.
	/// </summary>
	private const string quoteStringDouble = @"""""";

	/// <summary>
	/// Each member's value is its delimiter character, so casting it to char gives the character to
	/// write.
	/// </summary>
	public enum Delimiters
	{
		Comma = ',',
		Semicolon = ';',
		Tab = '\t',
		Pipe = '|'
	}

	public static byte[] Export(ResourceItemDto[] translationsDto, string srcLang, string dstLang)
	{
		var formatter = new CsvFormatter(translationsDto);
		// Encoding.UTF8.GetBytes emits no byte order mark.
		return Encoding.UTF8.GetBytes(formatter.Format());
	}

	public static List<ResourceItemDto> Import(byte[] csvBytes)
	{
		// Encoding.UTF8.GetString keeps a BOM as U+FEFF, which would otherwise end up inside the
		// first header name.
		var parser = new CsvParser(Encoding.UTF8.GetString(csvBytes).TrimStart('\uFEFF'));
		return parser.Parse();
	}

	public class CsvFormatter
	{
		public Delimiters Delimiter { get; set; } = Delimiters.Comma;
		public string LineBreak { get; set; } = "\r\n";

		/// <summary>
		/// Built lazily from Delimiter on the first field that reaches that check, so Delimiter
		/// must be set before Format is called.
		/// </summary>
		private char[] quoteRequiredChars;
		private readonly ResourceItemDto[] translations;

		public CsvFormatter(ResourceItemDto[] translations)
		{
			this.translations = translations;
		}

		public string Format()
		{
			var writer = new StringWriter();

			WriteTitle(writer);
			foreach (var dto in translations)
			{
				WriteRecord(writer, dto);
			}

			return writer.ToString();
		}

		private void WriteFieldSeparator(StringWriter writer)
		{
			writer.Write((char)Delimiter);
		}

		private void WriteLineBreak(StringWriter writer)
		{
			writer.Write(LineBreak);
		}

		/// <summary>
		/// A field is quoted when it contains a quote, starts or ends with a space, or contains CR,
		/// LF or the delimiter; null and empty values are never quoted. For example, say "hi" is
		/// written as "say ""hi""".
		/// </summary>
		private bool ShouldQuote(string? value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return false;
			}

			if (value.Contains(quoteStringSingle))
			{
				return true;
			}

			if (value[0] == ' ' || value[^1] == ' ')
			{
				return true;
			}

			if (quoteRequiredChars == null)
			{
				quoteRequiredChars = new[] {'\r', '\n', (char)Delimiter};
			}

			if (value.IndexOfAny(quoteRequiredChars) > -1)
			{
				return true;
			}

			return false;
		}

		private void WriteField(StringWriter writer, string? value)
		{
			bool shouldQuote = ShouldQuote(value);

			if (shouldQuote)
			{
				if (!string.IsNullOrEmpty(value))
				{
					// Quotes are doubled only when the field will be wrapped in quotes, which is
					// always the case when a quote is present.
					value = value.Replace(quoteStringSingle, quoteStringDouble);
				}

				writer.Write(quoteStringSingle);
			}

			writer.Write(value);

			if (shouldQuote)
			{
				writer.Write(quoteStringSingle);
			}
		}

		/// <summary>
		/// The trailing separator after the last column matches the layout of WriteRecord.
		/// </summary>
		private void WriteTitle(StringWriter writer)
		{
			WriteField(writer, keyColumn);
			WriteFieldSeparator(writer);
			WriteField(writer, valueColumn);
			WriteFieldSeparator(writer);
			WriteField(writer, defaultValueColumn);
			WriteFieldSeparator(writer);
			WriteField(writer, commentColumn);
			WriteFieldSeparator(writer);
			WriteLineBreak(writer);
		}

		private void WriteRecord(StringWriter writer, ResourceItemDto item)
		{
			WriteField(writer, item.Key);
			WriteFieldSeparator(writer);
			WriteField(writer, item.Value);
			WriteFieldSeparator(writer);
			WriteField(writer, item.DefaultValue);
			WriteFieldSeparator(writer);
			WriteField(writer, item.Comment);
			WriteFieldSeparator(writer);
			WriteLineBreak(writer);
		}
	}

	/// <summary>
	/// Used only as keys for column indexes, so member order does not have to match the column
	/// order in the file.
	/// </summary>
	public enum Columns
	{
		Key,
		Translation,
		Comment,
		OriginalText
	}

	/// <summary>
	/// Results of trying one candidate delimiter on the first records.
	/// </summary>
	private class DelimiterInfo
	{
		public bool ColumnsDiscrepancy { get; set; }

		public int ColumnsCount { get; set; }
	}

	public class CsvParser
	{
		/// <summary>
		/// The first record plus up to two more are compared when checking each candidate
		/// delimiter.
		/// </summary>
		private const int maxAnalyzeRecords = 3;

		/// <summary>
		/// Used to recognise a key column by its content when no column is named Key.
		/// </summary>
		private static readonly string[] keyPrefixes =
		{
			"AdsiInjectable.", "ApprovalRequests.", "Columns.", "Common.", "Configuration.", "Countries.", "Directory.",
			"EditorHtml.", "Examples.", "OperationNames.", "Pss.", "Reports.", "SignIn."
		};


		private static readonly char[] possibleDelimiters = { ',', ';', '\t', '|' };

		/// <summary>
		/// Lines beginning with # are treated as comments by TextFieldParser and skipped in every
		/// pass.
		/// </summary>
		private const string commentToken = "#";


		/// <summary>
		/// Filled by ReadHeader through Add, which throws on a key that is already present, so
		/// Parse is meant to run once per instance.
		/// </summary>
		private Dictionary<Columns, int> columnIndexes = new Dictionary<Columns, int>();

		private readonly string unparsedCsv;

		public string Delimiter { get; set; }

		public CsvParser(string csv)
		{
			unparsedCsv = csv;
		}

		/// <summary>
		/// The order matters: DetectDelimiter sets Delimiter, which the other passes use, and
		/// ParseHeader fills columnIndexes, which ParseRows reads. Empty or whitespace-only input
		/// gives an empty list.
		/// </summary>
		public List<ResourceItemDto> Parse()
		{
			if (string.IsNullOrWhiteSpace(unparsedCsv))
				return new List<ResourceItemDto>();

			DetectDelimiter(unparsedCsv);

			bool haveHeader = ParseHeader(unparsedCsv);
			var records = ParseRows(unparsedCsv, haveHeader);

			return records;
		}

		private List<ResourceItemDto> ParseRows(string csv, bool haveHeader)
		{
			var records = new List<ResourceItemDto>();

			using (var reader = new StringReader(csv))
			{
				using var parser = new TextFieldParser(reader);
				parser.CommentTokens = new[] { commentToken };
				parser.TextFieldType = FieldType.Delimited;
				parser.HasFieldsEnclosedInQuotes = true;
				parser.TrimWhiteSpace = false;
				parser.SetDelimiters(Delimiter);

				// The first row is skipped only when both Key and Translation were found by name;
				// otherwise it is read as data. For example, with a first row of Common.Ok,OK,
				// that row becomes an item.
				var skipHeader = haveHeader;
				if (!columnIndexes.TryGetValue(Columns.Key, out var keyIdx))
				{
					keyIdx = -1;
				}

				if (!columnIndexes.TryGetValue(Columns.Translation, out var valueIdx))
				{
					valueIdx = -1;
				}

				if (!columnIndexes.TryGetValue(Columns.Comment, out var commentIdx))
				{
					commentIdx = -1;
				}

				while (!parser.EndOfData)
				{
					// Processing row.
					var fields = parser.ReadFields();

					if (skipHeader)
					{
						skipHeader = false;
						continue;
					}

					var translationDto = ReadRow(fields, keyIdx, valueIdx, commentIdx);
					if (translationDto != null)
					{
						records.Add(translationDto);
					}
				}
			}

			return records;
		}

		/// <summary>
		/// An index of -1 (column not mapped) or an index past the end of a short row gives a null
		/// field. The Original text column is never read on import.
		/// </summary>
		private ResourceItemDto? ReadRow(string?[] fields, int keyIdx, int valueIdx, int commentIdx)
		{
			// Some lines maybe don't have value in CSV. Fields will have length - 1.
			int length = fields.Length;

			string? keyField = (keyIdx < length && keyIdx != -1) ? fields[keyIdx] : null;
			string? valueField = (valueIdx < length && valueIdx != -1) ? fields[valueIdx] : null;
			string? commentField = (commentIdx < length && commentIdx != -1) ? fields[commentIdx] : null;

			// Key field is empty -> empty row.
			if (string.IsNullOrEmpty(keyField))
			{
				return null;
			}

			// An empty comment is stored as null.
			return new ResourceItemDto(keyField, valueField, string.IsNullOrEmpty(commentField) ? null : commentField);
		}

		/// <summary>
		/// Each candidate is parsed independently. The field count of the first record is recorded,
		/// and the candidate is marked if either of the next two records has a different count. The
		/// winner is an unmarked candidate with more than one column and the highest count. For
		/// example, with Key,Translation followed by Common.A,x;y, the comma gives 2 and 2 fields,
		/// while the semicolon gives 1 and then 2 and is marked, so the comma is chosen.
		/// </summary>
		private void DetectDelimiter(string csv)
		{
			var delimiters = new Dictionary<string, DelimiterInfo>(possibleDelimiters.Length);

			foreach (var possibleDelim in possibleDelimiters)
			{
				using (var reader = new StringReader(csv))
				{
					using var parser = new TextFieldParser(reader);
					parser.CommentTokens = new[] { commentToken };
					parser.TextFieldType = FieldType.Delimited;
					parser.HasFieldsEnclosedInQuotes = true;
					parser.TrimWhiteSpace = false;
					parser.SetDelimiters(possibleDelim.ToString());

					// Input with no readable rows is rejected before any fields are counted.
					if (parser.EndOfData)
						throw new InvalidRequestException(Strings.ErrorInvalidCsvGeneric);

					// TextFieldParser will throw an exception on empty line(Fails to detect number of fields).
					var header = parser.ReadFields();

					var delimiterInfo = new DelimiterInfo
					{
						ColumnsCount = header.Length,
						ColumnsDiscrepancy = false
					};

					for (int i = 1; !parser.EndOfData && (i < maxAnalyzeRecords); i++)
					{
						header = parser.ReadFields();

						if (header.Length != delimiterInfo.ColumnsCount)
						{
							delimiterInfo.ColumnsDiscrepancy = true;
						}
					}

					delimiters.Add(possibleDelim.ToString(), delimiterInfo);
				}
			}

			// Select delimiter. It will be with the biggest amount of fields in csv file.
			var detectedDelimiter = string.Empty;
			int maxColumnsCount = 0;

			foreach (var candidateDelim in delimiters)
			{
				// The strict comparison keeps the first candidate found with a given count.
				if (candidateDelim.Value is { ColumnsDiscrepancy: false, ColumnsCount: > 1 }
					&& candidateDelim.Value.ColumnsCount > maxColumnsCount)
				{
					detectedDelimiter = candidateDelim.Key;
					maxColumnsCount = candidateDelim.Value.ColumnsCount;
				}
			}

			// Raised when no candidate splits the first rows into a consistent count of at least
			// two columns.
			if ((maxColumnsCount < 2) || string.IsNullOrEmpty(detectedDelimiter))
			{
				throw new InvalidRequestException(Strings.ErrorInvalidCsvGeneric);
			}

			Delimiter = detectedDelimiter;
		}

		/// <summary>
		/// Returns true only when the header provides both Key and Translation by name; this tells
		/// ParseRows whether to skip the first row.
		/// </summary>
		private bool ParseHeader(string csv)
		{
			using (var reader = new StringReader(csv))
			{
				using var parser = new TextFieldParser(reader);
				parser.CommentTokens = new[] { commentToken };
				parser.TextFieldType = FieldType.Delimited;
				parser.HasFieldsEnclosedInQuotes = true;
				parser.TrimWhiteSpace = false;
				parser.SetDelimiters(Delimiter);

				if (!parser.EndOfData)
				{
					return ReadHeader(parser.ReadFields());
				}
			}
			return false;
		}

		/// <summary>
		/// Header names are matched case-insensitively. Any column found by name is recorded. If
		/// Key or Translation is missing, that column is guessed instead, and the method returns
		/// false so the first row is kept as data.
		/// </summary>
		private bool ReadHeader(string[] fields)
		{
			if (fields.Length < 2)
			{
				throw new InvalidRequestException(Strings.ErrorInvalidCsvGeneric);
			}

			var usedIndexes = new HashSet<int>();

			int keyIndex = FindColumnByName(fields, keyColumn);
			if (keyIndex != -1)
			{
				columnIndexes.Add(Columns.Key, keyIndex);
				usedIndexes.Add(keyIndex);
			}

			int valueIndex = FindColumnByName(fields, valueColumn);
			if (valueIndex != -1)
			{
				columnIndexes.Add(Columns.Translation, valueIndex);
				usedIndexes.Add(valueIndex);
			}

			int originalTextIdx = FindColumnByName(fields, defaultValueColumn);
			if (originalTextIdx != -1)
			{
				columnIndexes.Add(Columns.OriginalText, originalTextIdx);
				usedIndexes.Add(originalTextIdx);
			}

			int commentIndex = FindColumnByName(fields, commentColumn);
			if (commentIndex != -1)
			{
				columnIndexes.Add(Columns.Comment, commentIndex);
				usedIndexes.Add(commentIndex);
			}


			if ((keyIndex >= 0) && (valueIndex >= 0))
				return true;

			// Key column is missed. We need to know key column index to detect translation column index correctly
			if (keyIndex < 0)
			{
				keyIndex = FindKeyColumnByValue(fields);
				// A prefix match that falls on a column already taken by a named column is
				// ignored, and the first free column is used instead.
				if (keyIndex != -1 && !usedIndexes.Contains(keyIndex))
				{
					columnIndexes.Add(Columns.Key, keyIndex);
					usedIndexes.Add(keyIndex);
				}
				else
				{
					keyIndex = FindFirstAvailableColumn(fields, usedIndexes);
					if (keyIndex == -1)
					{
						throw new InvalidRequestException(Strings.ErrorInvalidCsvNoKey);
					}

					columnIndexes.Add(Columns.Key, keyIndex);
					usedIndexes.Add(keyIndex);
				}
			}

			if (valueIndex < 0)
			{
				// For example, with the first row OK,Common.Ok, the key is found by prefix at
				// index 1. The search for the translation starts at 1, which is taken, runs past
				// the end, and wraps to 0.
				valueIndex = FindTranslationColumnByIndex(fields, keyIndex, usedIndexes);
				if (valueIndex == -1)
				{
					throw new InvalidRequestException(Strings.ErrorInvalidCsvNoTranslation);
				}

				columnIndexes.Add(Columns.Translation, valueIndex);
				usedIndexes.Add(valueIndex);
			}

			return false;
		}

		private int FindColumnByName(string[] fields, string name)
		{
			for (int i = 0; i < fields.Length; i++)
			{
				if (string.IsNullOrEmpty(fields[i]))
				{
					continue;
				}

				if (string.Compare(name, fields[i], StringComparison.OrdinalIgnoreCase) == 0)
				{
					return i;
				}
			}

			return -1;
		}

		private int FindKeyColumnByValue(string?[] fields)
		{
			for (int i = 0; i < fields.Length; i++)
			{
				if (HasKeyPrefixes(fields[i]!))
				{
					return i;
				}
			}

			return -1;
		}

		private bool HasKeyPrefixes(string field)
		{
			foreach (var keyPrefix in keyPrefixes)
			{
				// Prefixes are compared case-insensitively.
				if (field.StartsWith(keyPrefix, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}

			return false;
		}

		private int FindFirstAvailableColumn(string[] fields, HashSet<int> usedIndexes)
		{
			for (int i = 0; i < fields.Length; i++)
			{
				if (!usedIndexes.Contains(i))
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// The search starts at the key column, which is already taken, so the first free column to
		/// its right is used. If none is free, the search wraps around to the columns on its left.
		/// </summary>
		private int FindTranslationColumnByIndex(string[] fields, int keyIndex, HashSet<int> usedIndexes)
		{
			for (int i = keyIndex; i < fields.Length; i++)
			{
				if (!usedIndexes.Contains(i))
				{
					return i;
				}
			}

			for (int i = 0; i < keyIndex; i++)
			{
				if (!usedIndexes.Contains(i))
				{
					return i;
				}
			}

			return -1;
		}
	}
}
