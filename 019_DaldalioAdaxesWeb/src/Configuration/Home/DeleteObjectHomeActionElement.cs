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
   }
}
