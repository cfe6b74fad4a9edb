/*
 * Reads a grid's required size limit and comma-separated page-size list from configuration, and
 * lazily turns the page sizes into a cached read-only list of integers. Entries that are not
 * integers are logged as warnings and skipped rather than failing the read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Configuration
{
    /// <summary>
    /// Represents a tablular grid settings.
    /// </summary>
    public class GridSettingsElement : ConfigurationElement
    {
        /// <summary>
        /// Gets or sets default size limit.
        /// </summary>
        [ConfigurationProperty("sizeLimit", IsRequired = true)]
        public int SizeLimit
        {
            get
            {
                return (int)this["sizeLimit"];
            }
            set
            {
                this["sizeLimit"] = value;
            }
        }

        /// <summary>
        /// Gets collection of possible page sizes as string.
        /// </summary>
        [ConfigurationProperty("possiblePageSizes", IsRequired = true)]
        [TypeConverter(typeof(CommaDelimitedStringCollectionConverter))]
        public CommaDelimitedStringCollection PossiblePageSizesStrings
        {
            get
            {
                return (CommaDelimitedStringCollection)this["possiblePageSizes"];
            }
        }

        /// <summary>
        /// Stays null until PossiblePageSizes is first read, then is reused; later edits to
        /// PossiblePageSizesStrings are not reflected.
        /// </summary>
        private ReadOnlyCollection<int> possiblePageSizes;

        /// <summary>
        /// Gets collection of possible page sizes.
        /// </summary>
        public ReadOnlyCollection<int> PossiblePageSizes
        {
            get
            {
                if (this.possiblePageSizes == null)
                {
                    var psStrings = this.PossiblePageSizesStrings;
                    // A null collection is returned without caching, so the next read tries again.
                    if (psStrings == null) return null;
                    List<int> psList = new List<int>(psStrings.Count);
                    int index;
                    foreach (string ps in psStrings)
                    {
                        // Parsed with the invariant culture, so "10,25,abc,50" yields 10, 25 and
                        // 50 with one warning for "abc".
                        if (!Int32.TryParse(ps, NumberStyles.Integer,
                            CultureInfo.InvariantCulture, out index))
                        {
                            // Check for number format
                            string error =
                                ExceptionHelper.FormatMessage(Strings.PageSizeInvalidTemplate, ps);
                            // The bad entry is skipped, and the remaining sizes keep their
                            // configured order.
                            ConfigurationHelper.LogReadingConfigWarning(error, null);
                        }
                        else
                        {
                            psList.Add(index);
                        }
                    }
                    // Wrapped read-only so callers cannot change the cached list.
                    this.possiblePageSizes = psList.AsReadOnly();
                }

                return this.possiblePageSizes;
            }
        }
    }
}
