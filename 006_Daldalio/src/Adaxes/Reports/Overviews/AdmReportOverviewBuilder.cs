using Daldalio.Adaxes.Remoting;
using System;
using Daldalio.Adaxes.Interop.Adsi.Reports.Overviews;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Reports.Overviews
{
    /// <summary>
    /// This class represents an object that contains a collection of methods that can be used to initialize or modify property values of an AdmReportOverview object at once.
    /// </summary>
    [ComVisible(true)]
    public class AdmReportOverviewBuilder : AdmMarshalByRefObject, IAdmReportOverviewBuilder
    {
        #region Fields.

        private IAdmReportOverviewItem[] mainItems;
        private IAdmReportOverviewItem[] sidebarItems;
        private readonly IAdmObject overview;
        #endregion Fields.

        #region Construction and destruction.

        /// <summary>
        /// Initializes a new instance of the AdmReportOverviewBuilder class with the overview object to which the builder object is associated.
        /// </summary>
        public AdmReportOverviewBuilder(IAdmObject overview)
        {
            if (overview == null)
            {
                throw new ArgumentNullException("overview");
            }
            this.overview = overview;
        }

        #endregion //Construction and destruction.

        #region IAdmReportOverviewBuilder.

        /// <summary>
        /// Returns a builder that can be used to initialize a new report overview item.
        /// </summary>
        /// <param name="itemIndexArg">Zero-based index of the item in the IAdmReportOverview.MainReports collection.</param>
        /// <returns>A new report overview item builder.</returns>
        /// <seealso cref="Daldalio.Adaxes.Interop.Adsi.Reports.Overviews.IAdmReportOverviewItemBuilder"/> 
        public IAdmReportOverviewItemBuilder CreateMainSectionItemBuilder(int itemIndexArg)
        {
            // The item list loads on first use, so an index check can trigger that load; an
            // overview with no main items rejects every index.
            if ((itemIndexArg < 0) || (itemIndexArg >= MainItems.Length))
            {
                throw new ArgumentOutOfRangeException("itemIndexArg");
            }

            return new AdmReportOverviewItemBuilder(MainItems[itemIndexArg]);
        }

        /// <summary>
        /// Returns a builder that can be used to initialize a new report overview item.
        /// </summary>
        /// <param name="itemIndexArg">Zero-based index of the item in the IAdmReportOverview.SidebarReports collection.</param>
        /// <returns>A new report overview item builder.</returns>
        /// <seealso cref="Daldalio.Adaxes.Interop.Adsi.Reports.Overviews.IAdmReportOverviewItemBuilder"/> 
        public IAdmReportOverviewItemBuilder CreateSidebarItemBuilder(int itemIndexArg)
        {
            if ((itemIndexArg < 0) || (itemIndexArg >= SidebarItems.Length))
            {
                throw new ArgumentOutOfRangeException("itemIndexArg");
            }

            return new AdmReportOverviewItemBuilder(SidebarItems[itemIndexArg]);
        }
        #endregion //IAdmReportOverviewBuilder.

        #region Private area.

        /// <summary>
        /// The list of predefined report overview items in main display area.
        /// </summary>
        /// <seealso cref="Daldalio.Adaxes.Interop.Adsi.Reports.Overviews.IAdmReportOverviewItem"/>
        private IAdmReportOverviewItem[] MainItems
        {
            get
            {
                // The list is read once and cached for the builder's lifetime, so later changes to
                // the overview are not seen by this builder.
                if (mainItems == null)
                {
                    // Load the objects via IAdmReportOverview interface.
                    if (overview != null)
                    {
                        // The cast throws if the object given to the constructor does not
                        // implement IAdmReportOverview.
                        var overviewItem = (IAdmReportOverview)overview;
                        mainItems = overviewItem.MainReports;
                    }
                    // A null list from the overview becomes an empty array, so index checks see
                    // length zero rather than a null.
                    if (mainItems == null)
                    {
                        mainItems = new IAdmReportOverviewItem[0];
                    }
                }

                return mainItems;
            }
        }

        /// <summary>
        /// The list of predefined report overview items in sidebar display area.
        /// </summary>
        /// <seealso cref="Daldalio.Adaxes.Interop.Adsi.Reports.Overviews.IAdmReportOverviewItem"/>
        private IAdmReportOverviewItem[] SidebarItems
        {
            get
            {
                // Same lazy load and empty-array fallback as MainItems, applied to the sidebar
                // list.
                if (sidebarItems == null)
                {
                    // Load the objects via IAdmReportOverview interface.
                    if (overview != null)
                    {
                        var overviewItem = (IAdmReportOverview)overview;
                        sidebarItems = overviewItem.SidebarReports;
                    }
                    if (sidebarItems == null)
                    {
                        sidebarItems = new IAdmReportOverviewItem[0];
                    }
                }

                return sidebarItems;
            }
        }
        #endregion
    }
}
