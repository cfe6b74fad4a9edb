/*
 * Serialization wrapper that reads and writes an array of services as XML, with a "services" root
 * and one "service" element for each service.
 */
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi.CloudServices;


namespace Daldalio.Adaxes.Adsi.Microsoft365
{
   [XmlRoot("services", Namespace = "http://schemas.example/adaxes")]
   public class AdmM365ServicesHolder
   {
      [XmlElement("service", Namespace = "http://schemas.example/adaxes")]
      public AdmM365Service[] Services
      {
         get { return this.services; }
         set { this.services = value; }
      }

      private AdmM365Service[] services;
   }
}
