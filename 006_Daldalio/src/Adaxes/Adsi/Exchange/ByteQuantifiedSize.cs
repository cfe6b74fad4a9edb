/*
 * Holds a size as a raw count of bytes and converts it to and from binary units, each 1024 times
 * the unit below. The To and From methods shift by multiples of ten bits, while TryParse reads
 * text such as 50GB, 1.5GB or a byte count in parentheses and sets the result through the Bytes
 * setter. Equality and hashing look only at the byte count, and ToString writes that count with no
 * unit.
 */
using System;
using System.Text;
using System.Globalization;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    internal struct ByteQuantifiedSize
    {
        private ulong bytes;

        public ByteQuantifiedSize(ulong byteValue)
        {
            bytes = byteValue;
        }

        public bool Equals(ByteQuantifiedSize other)
        {
            return other.bytes == this.bytes;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            // Only a boxed ByteQuantifiedSize of exactly this type can be equal, so a boxed ulong
            // with the same count is not.
            if (obj.GetType() != typeof(ByteQuantifiedSize)) return false;

            return this.Equals((ByteQuantifiedSize)obj);
        }

        public override int GetHashCode()
        {
            return bytes.GetHashCode();
        }

        #region Properties

        public ulong Bytes
        {
            get { return bytes; }
            set { bytes = value; }
        }

        #endregion

        #region Methods

        public ulong ToBytes()   { return bytes; }
        /// <summary>
        /// Right shifts drop the remainder, so 1536 bytes gives 1 KB and 1023 bytes gives 0.
        /// </summary>
        public ulong ToKB()      { return bytes >> 10; }
        public ulong ToMB()      { return bytes >> 20; }
        public ulong ToGB()      { return bytes >> 30; }
        public ulong ToTB()      { return bytes >> 40; }

        #endregion

        #region Static Methods

        public static ByteQuantifiedSize FromBytes(ulong bytesValue) { return new ByteQuantifiedSize(bytesValue); }
        /// <summary>
        /// Left shifts discard bits pushed past 64, so FromTB(16777216) comes out as 0 bytes.
        /// </summary>
        public static ByteQuantifiedSize FromKB(ulong kbValue)       { return new ByteQuantifiedSize(kbValue << 10); }
        public static ByteQuantifiedSize FromMB(ulong mbValue)       { return new ByteQuantifiedSize(mbValue << 20); }
        public static ByteQuantifiedSize FromGB(ulong gbValue)       { return new ByteQuantifiedSize(gbValue << 30); }
        public static ByteQuantifiedSize FromTB(ulong tbValue)       { return new ByteQuantifiedSize(tbValue << 40); }

        /// <summary>
        /// On failure this returns the default value of 0 bytes, which callers cannot tell apart
        /// from a parsed "0KB".
        /// </summary>
        public static ByteQuantifiedSize Parse(string expression)
        {
            ByteQuantifiedSize value;
            if (TryParse(expression, out value))
                return value;
            return default(ByteQuantifiedSize);
        }

        private enum Quantifier : ulong
        {
            B = 1,
            KB = 1024,
            MB = 1024 * 1024,
            GB = 1024 * 1024 * 1024,
            /// <summary>
            /// The ulong cast makes the four-way product be computed as ulong, since 1024 to the
            /// fourth does not fit in an int constant.
            /// </summary>
            TB = ((ulong)1024) * 1024 * 1024 * 1024
        }

        /// <summary>
        /// Converts a string expression to a ByteQuantifiedSize value.
        /// </summary>
        /// <param name="expression">String expression parameter.</param>
        /// <param name="size">Parsed value.</param>
        /// <returns>True if conversion succeeded; otherwise, false.</returns>
        /// <remarks>
        /// The expression should be in form of scalar value and multiplier,
        /// for example 50GB, or contain the number of bytes in parenthesis,
        /// for example 100MB (104857600 bytes).
        /// </remarks>
        public static bool TryParse(string expression, out ByteQuantifiedSize size)
        {
            size = default(ByteQuantifiedSize);

            string scalarValueString = String.Empty;
            string fractionString = String.Empty;
            // This default never reaches a result: a successful parse needs a digit string, and
            // each branch that finds one also sets q.
            Quantifier q = Quantifier.KB;

            int lp = expression.IndexOf('(');
            int rp = expression.IndexOf(')');
            if ((lp >= 0) && (rp >= 0) && (lp < rp))
            {
                // The substring runs from the '(' up to but not including the ')', and every digit
                // in it is joined, so "100MB (104857600 bytes)" yields 104857600 bytes.
                scalarValueString = RemoveNonNumericCharacters(expression.Substring(lp, rp - lp));
                // assume that if number is in quantified in parenthesis, it is bytes
                q = Quantifier.B;
            }
            else
            {
                // B is tried last because every other unit name ends in B; tried first, "50GB"
                // would match at index 3 and read as 50 bytes.
                foreach (Quantifier quantifier in
                         new Quantifier[]
                         {
                             Quantifier.KB, Quantifier.MB, Quantifier.GB, Quantifier.TB, Quantifier.B
                         })
                {
                    int i = expression.IndexOf(quantifier.ToString(), StringComparison.Ordinal);
                    // The match is ordinal and case-sensitive, so "50gb" finds no unit and the
                    // parse fails, and a unit at index 0 is skipped because no number precedes it.
                    if (i > 0)
                    {
                        // Digits after the first '.' form a fraction of the unit; every other
                        // non-digit before the unit is removed, so a minus sign is lost.
                        string scalarPart = expression.Substring(0, i);
                        int point = scalarPart.IndexOf('.');
                        if (point >= 0)
                        {
                            fractionString = RemoveNonNumericCharacters(scalarPart.Substring(point + 1));
                            scalarPart = scalarPart.Substring(0, point);
                        }
                        scalarValueString = RemoveNonNumericCharacters(scalarPart);
                        q = quantifier;
                        break;
                    }
                }
            }

            // Text such as ".5KB" reaches here with a fraction but an empty whole part, and is
            // rejected.
            if (scalarValueString.Length == 0)
                return false;

            ulong scalarValue;
            if (!ulong.TryParse(scalarValueString, out scalarValue))
                return false;

            size.Bytes = scalarValue * (ulong)q;

            if (fractionString.Length > 0)
            {
                decimal fraction;
                if (!decimal.TryParse("0." + fractionString, NumberStyles.AllowDecimalPoint,
                                      CultureInfo.InvariantCulture, out fraction))
                    return false;
                // For "1.5GB" the whole part gives 1073741824 bytes and 0.5 of a GB adds
                // 536870912, for 1610612736; the cast cuts any fraction of a byte, so "0.3KB"
                // gives 307.
                size.Bytes += (ulong)(fraction * (ulong)q);
            }

            return true;
        }

        private static string RemoveNonNumericCharacters(string value)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < value.Length; ++i)
                if (char.IsNumber(value[i]))
                    result.Append(value[i]);
            return result.ToString();
        }

        #endregion

        /// <summary>
        /// Returns a string that represents the current ByteQuantifiedSize value.
        /// </summary>
        /// <returns>string that represents the current ByteQuantifiedSize value.</returns>
        public override string ToString()
        {
            // The output has no unit or parentheses, so passing it back to TryParse returns false.
            return bytes.ToString(CultureInfo.InvariantCulture);
        }
    }
}
