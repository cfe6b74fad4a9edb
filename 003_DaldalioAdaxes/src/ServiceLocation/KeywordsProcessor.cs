using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Daldalio.Adaxes.ServiceLocation
{
    /// <summary>
    /// Processes keywords property of a service connection point.
    /// </summary>
    /// <remarks>
    /// There is 255 symbols limit for a windows security authority
    /// SCP keyword attribute. To overcome this limitation keywords
    /// with key/value pair values are spread on a number of attributes.
    /// Parts of those attributes are merged on reading SCP. This class
    /// implements an algorithm to spread and merge SCP keyword attributes.
    /// </remarks>
    public static class KeywordsProcessor
    {
        /// <summary>
        /// The limit applies to each keyword as a whole, counting key, separators, part number and
        /// value.
        /// </summary>
        internal const int KeywordMaxLength = 255;

        private const char Separator = '=';
        private const char PartNumberSeparator = ':';

        /// <summary>
        /// Parses collection of keywords splitting key/value and merging values.
        /// </summary>
        /// <param name="keywords">Collection of keywords.</param>
        /// <returns>Dictionary with string keys and string values.</returns>
        public static IDictionary<string, string> Parse(ICollection<string> keywords)
        {
            if (keywords == null)
            {
                throw new ArgumentNullException("keywords");
            }

            Dictionary<string, string> fullSetOfKeywords =
                new Dictionary<string, string>(keywords.Count, StringComparer.Ordinal);

            Dictionary<string, List<ValuePart>> splitValues =
                new Dictionary<string, List<ValuePart>>(StringComparer.Ordinal);

            // Manage value parts.
            foreach (string keyword in keywords)
            {
                // A keyword without '=' is stored with a null value; the first occurrence of a key
                // wins.
                int iSeparator = keyword.IndexOf(Separator);
                if (iSeparator < 0)
                {
                    if (!fullSetOfKeywords.ContainsKey(keyword))
                    {
                        fullSetOfKeywords.Add(keyword, null);
                    }

                    continue;
                }

                // The split happens at the first '=', so a value may itself contain '='.
                string key = keyword.Substring(0, iSeparator);
                string value = keyword.Substring(iSeparator + 1);

                string fullKey;
                int? partNumber;

                // Check part number.
                int iPartNumber = key.LastIndexOf(PartNumberSeparator);
                if (iPartNumber == -1)
                {
                    fullKey = key;
                    partNumber = null;
                }
                else
                {
                    fullKey = key.Substring(0, iPartNumber);

                    string strPartNumber = key.Substring(iPartNumber + 1);
                    try
                    {
                        partNumber = int.Parse(strPartNumber, CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        // Suppress part number and treat keyword as a single part for backward compatibility.
                        partNumber = null;
                        // A suffix that is not an integer, as in "a:b", keeps the whole key and
                        // treats the value as a single part.
                        fullKey = key;
                    }
                }

                // Add.
                if (!partNumber.HasValue)
                {
                    // A single-part value already present takes precedence, including over split
                    // parts merged later.
                    if (!fullSetOfKeywords.ContainsKey(fullKey))
                    {
                        fullSetOfKeywords.Add(fullKey, value);
                    }

                    continue;
                }

                List<ValuePart> valueParts;
                if (!splitValues.TryGetValue(fullKey, out valueParts))
                {
                    valueParts = new List<ValuePart>();
                    splitValues.Add(fullKey, valueParts);
                }

                valueParts.Add(new ValuePart(partNumber.Value, value));
            }

            // Merge and add to result.
            foreach (KeyValuePair<string, List<ValuePart>> pair in splitValues)
            {
                // Merged split values are added only when no plain keyword with that key exists.
                if (!fullSetOfKeywords.ContainsKey(pair.Key))
                {
                    fullSetOfKeywords.Add(pair.Key, ValuePart.AssembleValue(pair.Value.ToArray()));
                }
            }

            return fullSetOfKeywords;
        }

        /// <summary>
        /// Assembles dictionary of keywords splitting values if needed.
        /// </summary>
        /// <param name="keywords">Dictionary of keywords to assemble.</param>
        /// <returns>Collection of assembled and splitted keywords.</returns>
        public static ICollection<string> Assemble(IDictionary<string, string> keywords)
        {
            if (keywords == null)
            {
                throw new ArgumentNullException("keywords");
            }

            List<string> result = new List<string>(keywords.Count);
            Assemble(keywords, result);

            return result;
        }

        /// <summary>
        /// Assembles dictionary of keywords splitting values if needed.
        /// </summary>
        /// <param name="keywords">Dictionary of keywords to assemble.</param>
        /// <param name="result">Target for assembled keywords.</param>
        public static void Assemble(IDictionary<string, string> keywords, ICollection<string> result)
        {
            if (keywords == null)
            {
                throw new ArgumentNullException("keywords");
            }

            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            foreach (KeyValuePair<string, string> pair in keywords)
            {
                // We do not expect big lists of keywords so Ienumerable instance
                // will not be returned from AssebleSafe enough memory will be often freed.
                foreach (string keyword in AssembleSafe(pair.Key, pair.Value))
                {
                    result.Add(keyword);
                }
            }
        }

        /// <summary>
        /// Assembles key/value pair taking care about maximal keyword length.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value to assemble and split if needed.</param>
        /// <returns>The array of assembled and splitted keywords.</returns>
        public static string[] AssembleSafe(string key, string value)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            if (value == null)
            {
                return new string[] { Assemble(key, null) };
            }

            // One is added for the '='; for example, with key "K" a 254-character value gives 256
            // and is split.
            if (key.Length + value.Length + 1 > KeywordMaxLength)
            {
                // Reserves room for '=' and ':' plus four characters for the part number; with key
                // "K", each part holds 248 characters.
                int maxValueLength =
                    KeywordMaxLength - key.Length - 1 - 1 - 4; // = for separator, : for part number, 3 places for number

                // Split.
                ValuePart[] valueParts = ValuePart.SplitValue(value, maxValueLength);
                return AssembleValueParts(key, valueParts);
            }
            else
            {
                // A value that fits exactly, key plus '=' plus value equal to 255, stays whole.
                return new string[] { Assemble(key, value) };
            }
        }

        /// <summary>
        /// Assembles keyword from key/value pair.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        /// <returns>Assembled keyword.</returns>
        public static string Assemble(string key, string value)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            // A null value yields the bare key, which Parse reads back as a null value.
            if (value == null)
            {
                return key;
            }

            return key + Separator + value;
        }

        private static string[] AssembleValueParts(string key, ValuePart[] valueParts)
        {
            List<string> result = new List<string>(valueParts.Length);

            for (int i = 0; i < valueParts.Length; i++)
            {
                ValuePart valuePart = valueParts[i];
                // Part numbers start at 0 and are written in decimal without padding, for example
                // "Key:0", "Key:1".
                string fullKey = key + PartNumberSeparator + valuePart.PartNumber;
                result.Add(Assemble(fullKey, valuePart.PartText));
            }

            return result.ToArray();
        }

        private sealed class ValuePart : IComparable<ValuePart>
        {
            private readonly int partNumber;
            private readonly string partText;

            public ValuePart(int partNumber, string partText)
            {
                this.partNumber = partNumber;
                this.partText = partText;
            }

            public int CompareTo(ValuePart other)
            {
                if (other == null)
                {
                    return 1;
                }

                // We do not expect numberes to be equal.
                return this.partNumber.CompareTo(other.partNumber);
            }

            public int PartNumber
            {
                get { return this.partNumber; }
            }

            public string PartText
            {
                get { return this.partText; }
            }

            /// <summary>
            /// maxLength must be positive; zero would never advance, and a negative value throws.
            /// An empty value gives no parts.
            /// </summary>
            public static ValuePart[] SplitValue(string value, int maxLength)
            {
                int currentPart = 0;
                // Capacity is an estimate; for example, a 500-character value with maxLength 248
                // reserves 3 entries.
                List<ValuePart> result = new List<ValuePart>(value.Length / maxLength + 1);

                for (int position = 0; position < value.Length; position += maxLength, currentPart++)
                {
                    string text = value.Substring(position, Math.Min(maxLength, value.Length - position));
                    ValuePart valuePart = new ValuePart(currentPart, text);
                    result.Add(valuePart);
                }

                return result.ToArray();
            }

            public static string AssembleValue(ValuePart[] valueParts)
            {
                // Sort.
                Array.Sort(valueParts);

                // Append.
                StringBuilder sb = new StringBuilder();
                foreach (ValuePart part in valueParts)
                {
                    sb.Append(part.PartText);
                }

                return sb.ToString();
            }
        }
    }
}
