using System;
using System.Globalization;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Search
{
    /// <summary>
    /// A search value over a time stamp property chosen as a number of days ago (the drop-down of
    /// the past time stamp and last logon processors): objects whose time stamp lies at least that
    /// many days in the past; -1 stands for "never", a time stamp that is absent or zero. Its text
    /// form is the invariant day count.
    /// </summary>
    public struct DaysAgoSearchValue : ICustomSearchValue
    {
        /// <summary>
        /// The day count that stands for "never".
        /// </summary>
        public const int Never = -1;

        private readonly int daysAgo;

        public DaysAgoSearchValue(int daysAgo)
        {
            this.daysAgo = daysAgo;
        }

        /// <summary>
        /// Gets the number of days, or <see cref="Never"/>.
        /// </summary>
        public int DaysAgo
        {
            get { return daysAgo; }
        }

        public string ToSearchFilter(string propertyName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            if (daysAgo == Never)
            {
                return "(|" + FilterBuilder.CreateAttributeDoesNotHaveValueFilter(propertyName)
                    + FilterBuilder.Create(propertyName, "0") + ")";
            }

            long limit = DateTime.Now.AddDays(-daysAgo).ToFileTime();
            return "(&" + FilterBuilder.CreateNegation(FilterBuilder.Create(propertyName, "0"))
                + FilterBuilder.CreateLess(propertyName, limit) + ")";
        }

        public static DaysAgoSearchValue Parse(string str)
        {
            if (string.IsNullOrEmpty(str))
                return new DaysAgoSearchValue();

            int parsedDaysAgo;
            if (!int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsedDaysAgo))
            {
                throw new FormatException(global::Resources.Strings.InvalidFormat);
            }
            return new DaysAgoSearchValue(parsedDaysAgo);
        }

        public override string ToString()
        {
            return daysAgo.ToString(CultureInfo.InvariantCulture);
        }
    }
}
