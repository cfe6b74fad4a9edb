using System;
using System.Configuration;
using System.ComponentModel;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Home;

namespace Daldalio.Adaxes.Web.Configuration.Home
{
   /// <summary>
   /// Configures home action that executes a custom command for a currently selected Active Directory object.
   /// </summary>
   public class CustomCommandHomeActionElement : TargetObjectHomeActionElement
   {
      /// <summary>
      /// Override this in a derived class to return the name of the XML element
      /// representing the particular home action.
      /// </summary>
      /// <returns>The name of the XML element corresponding to the home action.</returns>
      public override string ElementName
      {
         // Must match the XML element name of this action.
         get { return "customCommand"; }
      }

      /// <summary>
      /// Gets or sets a universally unique identifier of a custom command that will be executed
      /// by this home action for the currently selected Active Directory object.
      /// </summary>
      [ConfigurationProperty("customCommandId", IsRequired = true)]
      [TypeConverter(typeof(GuidConverter))]
      public Guid CustomCommandId
      {
         get
         {
            // Required. GuidConverter turns the attribute text into a Guid, so text that is not a
            // valid GUID makes loading fail.
            return (Guid)this["customCommandId"];
         }
         set
         {
            this["customCommandId"] = value;
         }
      }

       /// <summary>
       /// Builds the home page action this element describes, for the given request.
       /// </summary>
       public override HomeAction CreateAction(IHttpContext context)
       {
           return new CustomCommandHomeAction(this, context);
       }
   }
}
