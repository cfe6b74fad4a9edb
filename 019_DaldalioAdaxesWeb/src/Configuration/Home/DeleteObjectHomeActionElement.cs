using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Home;

namespace Daldalio.Adaxes.Web.Configuration.Home
{
   /// <summary>
   /// Configures the home action for deleting an Active Directory object.
   /// </summary>
   public class DeleteObjectHomeActionElement : TargetObjectHomeActionElement
   {
      /// <summary>
      /// Override this in a derived class to return the name of the XML element
      /// representing the particular home action.
      /// </summary>
      /// <returns>The name of the XML element corresponding to the home action.</returns>
      public override string ElementName
      {
         // Must match the XML element name of this action. This action has no settings beyond its
         // base class.
         get { return "deleteObject"; }
      }

       /// <summary>
       /// Builds the home page action this element describes, for the given request.
       /// </summary>
       public override HomeAction CreateAction(IHttpContext context)
       {
           return new DeleteObjectHomeAction(this, context);
       }
   }
}
