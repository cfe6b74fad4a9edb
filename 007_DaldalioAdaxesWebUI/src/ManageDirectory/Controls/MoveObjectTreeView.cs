/*
 * Tree view for choosing where to move directory objects. It uses a MoveObjectTreeViewDataSource
 * built from the current HTTP context. The moving object's path and domain are passed straight
 * through to that data source, while the business-units flag is kept in the control's own view
 * state. The DataSource property hides the base one and casts its value, relying on
 * CreateDataSource having produced this type.
 */
using System.Web;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls;

using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    public class MoveObjectTreeView : DirectoryTreeView, IMoveObjectTreeView
    {
        public AdsPath MovingObjectPath
        {
            get
            {
                return DataSource.MovingObjectPath;
            }
            set
            {
                DataSource.MovingObjectPath = value;
            }
        }

        public string MovingObjectsDomain
        {
            get
            {
                return DataSource.MovingObjectsDomain;
            }
            set
            {
                DataSource.MovingObjectsDomain = value;
            }
        }

        /// <summary>
        /// Whether the objects being moved come from the business units container; reads false when
        /// nothing has been stored.
        /// </summary>
        public bool AreMovingObjectsFromBusinessUnitsContainer
        {
            get { return ViewStateAccessor.GetValue("AreMovingObjectsFromBusinessUnitsContainer", false); }
            set { ViewStateAccessor.SetValue("AreMovingObjectsFromBusinessUnitsContainer", value); }
        }

        protected new MoveObjectTreeViewDataSource DataSource
        {
            get
            {
                // The cast throws InvalidCastException if the base data source is of another type,
                // which can only happen if CreateDataSource is overridden to return something
                // else.
                return (MoveObjectTreeViewDataSource)base.DataSource;
            }
        }

        protected override TreeViewDataSource CreateDataSource()
        {
            return new MoveObjectTreeViewDataSource(HttpContextImpl.GetCurrent(this.Context));
        }
    }
}
