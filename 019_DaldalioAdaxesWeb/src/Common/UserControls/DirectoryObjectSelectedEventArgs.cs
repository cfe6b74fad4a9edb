using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.DirectoryServices;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.Common.UserControls
{
   /// <summary>
   /// Contains the selected object full paths.
   /// </summary>
   public class DirectoryObjectSelectedEventArgs : EventArgs
   {
      /// <summary>
      /// Wraps the caller's list rather than copying it, so later changes the caller makes to that
      /// list show through this property.
      /// </summary>
      private ReadOnlyCollection<string> selectedObjectPaths;

      /// <summary>
      /// Initializes a new instance of the <see cref="DirectoryObjectSelectedEventArgs"/> class.
      /// </summary>
      public DirectoryObjectSelectedEventArgs(IList<string> selectedObjectPaths)
      {
         if (selectedObjectPaths == null)
         {
            throw new ArgumentNullException("selectedObjectPaths");
         }

         this.selectedObjectPaths = new ReadOnlyCollection<string>(selectedObjectPaths);
      }

      /// <summary>
      /// The selected object paths.
      /// </summary>
      public ReadOnlyCollection<string> SelectedObjectPaths
      {
         get { return selectedObjectPaths; }
      }
   }
}
