/*
 * Stores a size as one signed byte count and converts it to and from KB, MB, GB and TB using
 * powers of 1024. COM clients read and write the count through IAdmByteQuantifiedSize as an ADSI
 * large integer, while managed code uses the plain long TotalSize. The getters and setters all
 * read or write the single totalSize field. ToString picks the largest unit whose value is at
 * least 1, and ToExactString appends the exact byte count. The int-returning getters throw
 * OverflowException when the result exceeds int.MaxValue.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    [Guid("74B325C3-FA57-4EEB-88A9-18A923749DDF"), ComVisible(true), ProgId("Adaxes.AdmByteQuantifiedSize")]
    [Serializable]
    public class AdmByteQuantifiedSize : IAdmByteQuantifiedSize
    {
        /// <summary>
        /// The only state of the object; every unit getter and setter derives from it. Nothing here
        /// forbids negative values.
        /// </summary>
        private long totalSize = 0;

        public AdmByteQuantifiedSize()
        {
        }

        public AdmByteQuantifiedSize(long totalSize)
        {
            this.totalSize = totalSize;
        }

        public AdmByteQuantifiedSize(IAdmByteQuantifiedSize prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }

            // The prototype's ADSI large integer is flattened to a long, so the new object does
            // not keep a reference to the prototype.
            this.totalSize = AdsLargeInteger.ToInt64(prototype.TotalSize);
        }

        /// <summary>
        /// This explicit interface implementation serves COM callers. The getter wraps the current
        /// long in a new AdsLargeInteger, so changing the returned object does not change this
        /// size.
        /// </summary>
        Daldalio.Adaxes.Interop.Adsi.DataTypes.IADsLargeInteger Daldalio.Adaxes.Interop.Adsi.Exchange.IAdmByteQuantifiedSize.TotalSize
        {
            get
            {
                return new AdsLargeInteger(totalSize);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                totalSize = AdsLargeInteger.ToInt64(value);
            }
        }

        public long TotalSize
        {
            get
            {
                return totalSize;
            }

            set
            {
                totalSize = value;
            }
        }

        /// <summary>
        /// SetKBytes widens to long before shifting, so even int.MaxValue KB becomes
        /// 2,199,023,254,528 bytes without overflow.
        /// </summary>
        public static AdmByteQuantifiedSize CreateFromKBytes(int value)
        {
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException("value");
            }

            AdmByteQuantifiedSize ret = new AdmByteQuantifiedSize();
            ret.SetKBytes(value);
            return ret;
        }

        public static AdmByteQuantifiedSize CreateFromKBytes(long value)
        {
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException("value");
            }

            // Shifting left by 10 multiplies by 1024, for example 3 KB becomes 3072 bytes.
            return new AdmByteQuantifiedSize(value << 10);
        }

        public int GetBytes()
        {
            return ConvertToInt32(totalSize);
        }

        public int GetKBytes()
        {
            // The result rounds to the nearest KB with Math.Round's default round-half-to-even.
            // For example, 1536 bytes gives 1.5, which rounds to 2, and 2560 bytes gives 2.5,
            // which also rounds to 2.
            return ConvertToInt32((long)Math.Round(totalSize / 1024d));
        }

        public long GetKBytesSafe()
        {
            // The shift truncates instead of rounding, so 1536 bytes gives 1. The result always
            // fits in a long and never throws.
            return totalSize >> 10;
        }

        public double GetMBytes()
        {
            return totalSize / 1048576d;
        }

        public double GetGBytes()
        {
            return totalSize / 1073741824d;
        }

        public double GetTBytes()
        {
            return totalSize / 1099511627776d;
        }

        public void SetBytes(int valueArg)
        {
            totalSize = valueArg;
        }

        public void SetKBytes(int valueArg)
        {
            totalSize = ((long)valueArg) << 10;
        }

        public void SetMBytes(double valueArg)
        {
            // The cast to long truncates toward zero, so 1.5 MB stores 1,572,864 bytes and a tiny
            // fraction stores 0.
            totalSize = (long)(valueArg * 1048576d);
        }

        public void SetGBytes(double valueArg)
        {
            totalSize = (long)(valueArg * 1073741824d);
        }

        public void SetTBytes(double valueArg)
        {
            totalSize = (long)(valueArg * 1099511627776d);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            AdmByteQuantifiedSize other = obj as AdmByteQuantifiedSize;

            if (other == null)
            {
                return false;
            }

            // Equality depends only on the byte count, which keeps it consistent with GetHashCode.
            return other.totalSize == totalSize;
        }

        public override int GetHashCode()
        {
            return totalSize.GetHashCode();
        }

        public override string ToString()
        {
            return ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The method tries TB, GB, MB and then KB, and returns the first unit whose value is at
        /// least 1, with up to two decimals in the given culture. Zero and negative counts fall
        /// through to the plain "B" form.
        /// </summary>
        public string ToString(CultureInfo cultureInfo)
        {
            if (cultureInfo == null)
            {
                throw new ArgumentNullException("cultureInfo");
            }

            double tempSize = GetTBytes();
            if (tempSize >= 1)
            {
                return string.Format(cultureInfo, "{0:0.##} TB", tempSize);
            }

            tempSize = GetGBytes();
            if (tempSize >= 1)
            {
                return string.Format(cultureInfo, "{0:0.##} GB", tempSize);
            }

            tempSize = GetMBytes();
            if (tempSize >= 1)
            {
                return string.Format(cultureInfo, "{0:0.##} MB", tempSize);
            }

            // This step uses the rounded integer from GetKBytes, not a fraction. So 1536 bytes
            // prints "2 KB", 1023 bytes prints "1 KB" because 0.999 rounds up, and 511 bytes
            // rounds to 0 and prints "511 B".
            tempSize = GetKBytes();
            if (tempSize >= 1)
            {
                return string.Format(cultureInfo, "{0:0.##} KB", tempSize);
            }

            return string.Format(cultureInfo, "{0} B", totalSize);
        }

        public string ToExactString()
        {
            // AdsiStrings.BytesTemplate is formatted with the raw byte count in the current
            // culture.
            string bytesStr = string.Format(CultureInfo.CurrentCulture, AdsiStrings.BytesTemplate, totalSize);
            // The unit form is prepended only when the rounded KB count is above 1, which first
            // happens at 1536 bytes. For example, 2048 bytes gives the ToString result followed by
            // the byte text in parentheses.
            if (this.GetKBytes() > 1)
            {
                System.Text.StringBuilder bld = new System.Text.StringBuilder();
                bld.Append(this.ToString(CultureInfo.CurrentCulture));
                bld.Append(" (");
                bld.Append(bytesStr);
                bld.Append(")");
                return bld.ToString();
            }
            return bytesStr;
        }

        /// <summary>
        /// Values above int.MaxValue are rejected with OverflowException, and all other values are
        /// cast straight to int.
        /// </summary>
        private static int ConvertToInt32(long value)
        {
            if (value > int.MaxValue)
            {
                throw new OverflowException();
            }

            return (int)value;
        }
    }
}
