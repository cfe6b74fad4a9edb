/*
 * Decides whether a byte buffer looks like delimited text, returning the shared CSV FileType or
 * null; MimeParser.GetFileType consults it only after the static and XML analyzers return null.
 * Detect reads the first meaningful line through ReadLine and runs ParseLine, which looks for one
 * quote character wrapping fields with one separator beside it; that alone accepts the buffer.
 * Failing that, ParseLineWithoutQualifiers counts separators in the header and in a following
 * line, and IsSeparatorsValid accepts when some separator has the same count in both. The only
 * instance state is currentLine, which ReadLine advances and which persists across Detect calls on
 * one instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Daldalio.Adaxes.Utils.Mime
{
    public class CsvFileAnalyzer : FileAnalyzer
    {
        /// <summary>
        /// Lines whose first character after trimming is this sign are comments; ReadLine can skip
        /// them, and Detect handles them separately after the header.
        /// </summary>
        const char    comment = '#';

        private int currentLine = -1;
        private static readonly FileType csv = new FileType( "CSV", MimeTypeEnum.Csv );
        /// <summary>
        /// Tried in this order, and ParseLineWithoutQualifiers stops at the first one that yields a
        /// separator, so double quotes take precedence over single quotes.
        /// </summary>
        private static readonly char[]    possibleQualifiers = { '"', '\'' };
        /// <summary>
        /// ParseLineWithoutQualifiers counts only these when no quote layout fits, and accepts a
        /// lone separator found beside quotes only if it is one of these.
        /// </summary>
        private static readonly char[]    possibleDelimiters = { ',', ';', '\t' };
               
        /// <summary>
        /// Any exception while reading or parsing is swallowed, and the method returns null.
        /// </summary>
        public override FileType Detect( byte[] fileBytes )
        {
            try
            {
                using ( StreamReader streamReader = new StreamReader( new MemoryStream( fileBytes ) ) )
                {
                    // The header is the first non-empty, non-comment line holding at least one
                    // letter or digit; an empty buffer gives null here.
                    string headerLine = ReadLine( streamReader, true );

                    if ( String.IsNullOrEmpty( headerLine ) )
                    {
                        return null;
                    }

					var headerColumnSeparators = new Dictionary<char, int>();
					var qualifiers = new Dictionary<char, int>();

					ParseLine( headerLine, headerColumnSeparators, qualifiers );

					// Exactly one accepted quote with exactly one separator falls through to
					// return csv; otherwise the header is recounted by the second parser.
					if ( !IsQualifiersAndSeparatorsValid( headerColumnSeparators, qualifiers ) )
					{
						ParseLineWithoutQualifiers( headerLine, headerColumnSeparators );

						// A header with no separator is a single column and is not treated as CSV.
						if ( headerColumnSeparators.Count == 0 )
						{
							return null;
						}

						// Comments are not skipped here, so the loop below can inspect a line that
						// starts with '#'.
						string valueLine = ReadLine( streamReader, false );
						if ( String.IsNullOrEmpty( valueLine ) )
						{
							return null;
						}

						var contentColumnSeparators = new Dictionary<char, int>();

						// A '#' line that reproduces the header's separator count accepts the
						// buffer at once; otherwise the next line is read, until a non-comment
						// line remains or the buffer ends.
						while ( IsLineHaveCommentSign( valueLine ) )
						{
							contentColumnSeparators.Clear();
							ParseLineWithoutQualifiers( valueLine, contentColumnSeparators );

							if ( IsSeparatorsValid( headerColumnSeparators, contentColumnSeparators ) )
							{
								return csv;
							}

							valueLine = ReadLine( streamReader, false );
							if ( String.IsNullOrEmpty( valueLine ) )
							{
								return null;
							}
						}

						if ( String.IsNullOrEmpty( valueLine ) )
						{
							return null;
						}

						contentColumnSeparators.Clear();
						ParseLineWithoutQualifiers( valueLine, contentColumnSeparators );

						// Example: header "id,name,age" gives {',':3}; value "1,Ann,30" also gives
						// {',':3}, so csv; "1;Ann" gives {';':2}, sharing no count, so null.
						return IsSeparatorsValid( headerColumnSeparators, contentColumnSeparators ) ? csv : null;
					}

					return csv;
                }
            }
            catch ( Exception )
            {
            }
            return null;
        }

		private static bool IsLineHaveCommentSign( string line )
		{
			// Callers pass only lines already checked to be non-empty and trimmed, so index 0
			// exists.
			return line[0] == comment;
		}

        /// <summary>
        /// Returns the next trimmed line that is non-empty, not a comment when skipComments is set,
        /// and holds a letter or digit; null at end of stream. Skipped lines still advance the
        /// counter.
        /// </summary>
        private string ReadLine( StreamReader stream, bool skipComments )
        {
            string lineValue;
            int copiedLineNumber = currentLine;

            while ( ( lineValue = stream.ReadLine() ) != null )
            {
                copiedLineNumber += 1;
                lineValue = lineValue.Trim();
                if ( !lineValue.IsNullOrEmpty() )
                {
                    if ( !skipComments || !IsLineHaveCommentSign( lineValue ) )
                    {
                        // Stays true only for lines with no letter or digit, such as ',,,' or
                        // '---', which are passed over.
                        bool containsDigitsOnly = true;
                        foreach ( char key in lineValue )
                        {
                            if ( char.IsLetterOrDigit( key ) )
                            {
                                containsDigitsOnly = false;
                                break;
                            }
                        }
                        if ( !containsDigitsOnly )
                        {
                            // Committed only when a line is returned, so a null result leaves
                            // currentLine unchanged.
                            currentLine = copiedLineNumber;
                            return lineValue;
                        }
                    }
                }
            }
            return null;
        }

		/// <summary>
		/// Fills columnSeparators with a count per separator. Each quote character is tried first:
		/// the line is split into quote marks and text runs, quoted text is ignored, and the
		/// separator is read from the text beside the quotes. If none fits, every fallback
		/// delimiter is counted by the pieces Split yields.
		/// </summary>
		private static void ParseLineWithoutQualifiers( string lineValue, Dictionary<char, int> columnSeparators )
		{
			columnSeparators.Clear();

			string[] currentStrings = null;

			char configurationSeparator = ' ';
			char configurationQualifier = ' ';
			// True only until the first piece is examined, so it marks a line starting with
			// unquoted text; it is not reset between quote characters.
			bool quoteIsFirst = true;

			bool quotePresent = false;

			foreach ( char qualifier in possibleQualifiers )
			{
				string[] values = SplitAndKeepDelimiters( lineValue, qualifier );
				// The split returns an empty array for fewer than two quotes and 2n+1 slots
				// otherwise, so this means the quote occurs at least twice.
				if ( values.Length >= 3 )
				{
					bool inQuote = false;
					bool separatorFound = false;
					char separator1 = ' ';
					char separator2 = ' ';
					
					foreach ( string value in values )
					{
						// Trailing unused slots of the split array are null and land here.
						if ( String.IsNullOrEmpty( value ) )
						{
							quoteIsFirst = false;
							continue;
						}
						
						if ( value[0] == qualifier )
						{
							quoteIsFirst = false;
							inQuote = !inQuote;
							continue;
						}
						
						if ( inQuote )
						{
							quoteIsFirst = false;
							continue;
						}

						if ( !separatorFound )
						{
							// Text before the first opening quote ends with the separator, as in
							// 'a,"b"'; text after a closing quote starts with it, as in '"a",b'.
							if ( quoteIsFirst )
							{
								separator1 = value[value.Length - 1];
							}
							else
							{
								separator1 = value[0];
							}
							separatorFound = true;
							quoteIsFirst = false;
							continue;
						}

						// A second unquoted run confirms the separator when it begins with the
						// same character.
						separator2 = value[0];

						if ( separator1 == separator2 )
						{
							configurationSeparator = separator1;
							configurationQualifier = qualifier;				
							currentStrings = values;

							break;
						}
					}

					if ( currentStrings != null )
					{
						break;
					}

					// With only one unquoted run, its separator is kept if it is a known
					// delimiter.
					if ( separatorFound && Array.FindIndex( possibleDelimiters, c => c == separator1 ) != -1 )
					{
						configurationSeparator = separator1;
						configurationQualifier = qualifier;
						currentStrings = values;
						break;
					}
				}
			}

			// Example: '"a",b,"c"' yields the unquoted run ",b,", whose Split gives 3 pieces, so
			// the result is {',':3}; a run that is just the separator, as in '"a","b"', adds 1.
			if ( currentStrings != null )
			{
				bool isQuote = false;
				foreach ( string current in currentStrings )
				{
					if ( String.IsNullOrEmpty( current ) )
					{
						continue;
					}

					if ( current[0] == configurationQualifier )
					{
						isQuote = !isQuote;
						continue;
					}

					if ( isQuote )
					{
						continue;
					}

					int separatorsCount;

					if ( current[0] == configurationSeparator && current.Length == 1 )
					{
						columnSeparators.TryGetValue( configurationSeparator, out separatorsCount );
						columnSeparators[configurationSeparator] = separatorsCount + 1;
						continue;
					}

					int length = current.Split( configurationSeparator ).Length;
					if ( length <= 1 )
					{
						continue;
					}

					// When the previous counted run ended with the separator and this one starts
					// with it, one piece fewer is counted and the flag is cleared.
					if ( quotePresent && current[0] == configurationSeparator )
					{
						length--;
						quotePresent = false;
					}
					if ( current[current.Length - 1] == configurationSeparator )
					{
						quotePresent = true;
					}

					columnSeparators.TryGetValue( configurationSeparator, out separatorsCount );
					columnSeparators[configurationSeparator] = separatorsCount + length;
				}
				return;
			}

			// Each delimiter present is stored with its Split piece count, e.g. "a,b;c" gives
			// {',':2, ';':2}.
			foreach ( char separator in possibleDelimiters )
			{
				int count = lineValue.Split( separator ).Length;
				if ( count <= 1 )
				{
					continue;
				}
				columnSeparators[separator] = count;
			}
		}

        /// <summary>
        /// For each quote character, checks that it wraps fields: no letter or digit before an
        /// opening quote or after a closing one, all non-space neighbours the same character, and
        /// quotes pairing up. Accepted quotes go into qualifiers with their count of quoted fields,
        /// and their neighbour into columnSeparators.
        /// </summary>
        private static void ParseLine( string header, Dictionary<char, int> columnSeparators, Dictionary<char, int> qualifiers )
        {
            columnSeparators.Clear();
            qualifiers.Clear();
            bool isQuote = false;

			foreach ( char qualifier in possibleQualifiers )
            {
				string tempValue = header;
				// Doubled quotes are escapes inside a field; removing them keeps pairing intact,
				// e.g. '"a""b",c' becomes '"ab",c'.
				tempValue = tempValue.Replace( new String( qualifier, 2 ), "" );

				int index = 0;
				int endOfLine = tempValue.Length;
				int quotesCount = 0;
				isQuote = false;
				bool usedAsQualifier = true;
				var separatorsCandidates = new HashSet<char>();
				for ( ; index < endOfLine; index++ )
                {
					index = tempValue.IndexOf( qualifier, index );
					if ( index < 0 ) // not found
                    {
						break;
                    }
					quotesCount += 1;

					isQuote = !isQuote;
					// An opening quote is judged by the character before it, a closing one by the
					// character after; line start and end give '\0', which is neither a letter nor
					// a candidate.
					char neighbour = isQuote ? ( index > 0 ? tempValue[index - 1] : '\0' ) : ( index < endOfLine - 1 ? tempValue[index + 1] : '\0' );

					if ( Char.IsLetterOrDigit( neighbour ) )
					{
						usedAsQualifier = false;
						break;
					}
					if ( neighbour != '\0' && neighbour != ' ' )
					{
						separatorsCandidates.Add( neighbour );
						if ( separatorsCandidates.Count > 1 )
						{
							usedAsQualifier = false;
							break;
						}
                    }
                }
				// Example: '"a","b","c"' has six quotes, all neighbours ',', so qualifiers gets
				// ['"']=3 and columnSeparators gets [',']=1.
				if ( isQuote || quotesCount == 0 || quotesCount % 2 != 0 || separatorsCandidates.Count == 0 )
				{
					usedAsQualifier = false;
                }
				if ( usedAsQualifier )
				{
					if ( separatorsCandidates.Count == 1 )
					{
						char separatorCandidate = separatorsCandidates.First();
						int separatorsCount;
						columnSeparators.TryGetValue( separatorCandidate, out separatorsCount );
						columnSeparators[separatorCandidate] = separatorsCount + 1;
					}
					qualifiers.Add( qualifier, quotesCount / 2 );
                }
            }
			if ( qualifiers.IsNullOrEmpty() )
			{
				return;
			}

			// A single separator counted once per accepted quote means every accepted quote agreed
			// on it, so the result stands.
			if ( columnSeparators.Count == 1 )
			{
				if ( columnSeparators.First().Value == qualifiers.Count )
				{
					return;
				}
			}

			// Otherwise every character that is not a quote, letter, digit, tab or space is
			// counted as a separator; quoted text is skipped only when exactly one quote was
			// accepted.
			columnSeparators.Clear();
			isQuote = false;
			foreach ( char district in header )
			{
				if ( qualifiers.Count == 1 )
				{
					if ( district == qualifiers.First().Key )
					{
						isQuote = !isQuote;
						continue;
					}
				}
				if ( possibleQualifiers.Contains( district ) || isQuote || Char.IsLetterOrDigit( district ) || district.Equals( '\t' ) || district.Equals( ' ' ) )
				{
					continue;
				}
				int separatorsCount;
				columnSeparators.TryGetValue( district, out separatorsCount );
				columnSeparators[district] = separatorsCount + 1;
			}
			if ( columnSeparators.Count == 1 && qualifiers.Count == 1 )
			{
				return;
			}
			// With several quotes and one separator, the quote whose field count is one more than
			// the separator count is kept: two quoted fields around one comma give 2 = 1 + 1.
			if ( columnSeparators.Count == 1 && qualifiers.Count > 1 )
			{
				int count = columnSeparators.First().Value;
				foreach ( KeyValuePair<char, int> q in qualifiers )
				{
					if ( q.Value == count + 1 )
					{
						char key = q.Key;
						int value = q.Value;
						qualifiers.Clear();
						qualifiers[key] = value;
						return;
					}
				}
			}
		}

        /// <summary>
        /// True only when ParseLine settled on exactly one quote and one separator.
        /// </summary>
        private static bool IsQualifiersAndSeparatorsValid( Dictionary<char, int> headerColumnSeparators, Dictionary<char, int> qualifiers )
        {
            if ( headerColumnSeparators.IsNullOrEmpty() || qualifiers.IsNullOrEmpty() )
            {
                return false;
            }
            return ( headerColumnSeparators.Count == 1 && qualifiers.Count == 1 );
        }

        /// <summary>
        /// True as soon as any header separator appears in the content line with the same count;
        /// the others may differ.
        /// </summary>
        private static bool IsSeparatorsValid( Dictionary<char, int> headerColumnSeparators, Dictionary<char, int> contentColumnSeparators )
        {
            if ( headerColumnSeparators.Count == 0 || contentColumnSeparators.Count == 0 )
            {
                return false;
            }

            foreach ( KeyValuePair<char, int> value in headerColumnSeparators )
            {
                int referenceSeparatorValue;
                if ( contentColumnSeparators.TryGetValue( value.Key, out referenceSeparatorValue ) )
                {
                    if ( referenceSeparatorValue == value.Value )
                    {
                        return true;   
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Splits into text runs and single-character delimiter strings in order, e.g. "x'y'" gives
        /// "x", "'", "y", "'" and one null. Slots are sized for the worst case 2n+1;
        /// stringMas.Length - elementsCount is the next free slot, and unused slots stay null.
        /// </summary>
        private static string[] SplitAndKeepDelimiters( string values, char delimiter )
        {
			int delimitersCount = values.Count( x => x == delimiter );
            if ( delimitersCount < 2 )
            {
                return new string[] { };
            }
            
            int elementsCount = delimitersCount * 2 + 1;
            var stringMas = new string[elementsCount];
            int index = 0;
            int currentIndex;
            
            while ( ( currentIndex = values.IndexOf( delimiter, index ) ) != -1 )
            {
                if ( currentIndex - index > 0 )
                {
                    stringMas[stringMas.Length - elementsCount] = values.Substring( index, currentIndex - index );
                    elementsCount -= 1;
                }
                stringMas[stringMas.Length - elementsCount] = values.Substring( currentIndex, 1 );
                elementsCount -= 1;
                index = currentIndex + 1;
            }

            if ( index < values.Length )
            {
                stringMas[stringMas.Length - elementsCount] = values.Substring( index );
            }
            return stringMas;
        }
    }
}
