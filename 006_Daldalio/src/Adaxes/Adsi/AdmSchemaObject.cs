/*
 * Serves as the abstract base for schema entries and reads their attributes on demand through Get.
 * After the first non-null read, it keeps lDAPDisplayName in a field. Subclasses can seed the
 * property list with single-valued string, integer or GUID entries through the InsertPropertyEntry
 * overloads.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
   public abstract class AdmSchemaObject : AdmContainer, IAdmSchemaObject
   {
      private const int PropertyNotFoundErrorCode = -2147463155;

      private string ldapDisplayName;

      protected AdmSchemaObject()
      {
      }

      protected AdmSchemaObject(AdmObjectInfo objectInfo, AdmSearchResult entry)
         : base(objectInfo, entry)
      {
      }

      /// <summary>
      /// The field is tested again inside lock(this), so concurrent first reads fetch
      /// lDAPDisplayName only once; a null result is not kept and is fetched again on the next
      /// read.
      /// </summary>
      protected string LdapDisplayNameCached
      {
         get
         {
            if (this.ldapDisplayName == null)
            {
               lock (this)
               {
                  if (this.ldapDisplayName == null)
                     this.ldapDisplayName = (string) this.Get("lDAPDisplayName");
               }
            }
            return this.ldapDisplayName;
         }
      }

      public string SchemaGuid
      {
         get
         {
            // schemaIDGUID must hold exactly 16 bytes for new Guid(byte[]) to succeed; the "B"
            // format gives 32 hex digits in hyphen-separated groups enclosed in braces.
            return new Guid((byte[])this.Get("schemaIDGUID")).ToString("B");
         }
      }

      public string LdapDisplayName
      {
         get
         {
            return this.LdapDisplayNameCached;
         }
      }

      public string AdminDisplayName
      {
         get
         {
            return (string) this.Get("adminDisplayName");
         }
      }

      public int SystemFlags
      {
         get
         {
            return (int) this.Get("systemFlags");
         }
      }

      /// <summary>
      /// A missing systemOnly attribute counts as false. Only a COMException whose code equals
      /// PropertyNotFoundErrorCode is caught; any other error, or a string that bool.Parse rejects,
      /// propagates.
      /// </summary>
      public bool SystemOnly
      {
         get
         {
            try
            {
               return bool.Parse((string)this.Get("systemOnly"));
            }
            catch (COMException ex)
            {
               if (ex.ErrorCode == PropertyNotFoundErrorCode)
                  return false;
               throw;
            }
         }
      }

      /// <summary>
      /// Every schema object of this type reports the on-premise directory type.
      /// </summary>
      Directory.DirectoryTypes IAdmSchemaObject.DirectoryType
      {
         get
         {
            return Directory.DirectoryTypes.OnPremise;
         }
      }

      /// <summary>
      /// Each overload builds a one-value entry with the default operation value and passes it to
      /// SetEntryWithoutCloning; the entry is created here, so no other reference to it exists.
      /// </summary>
      protected void InsertPropertyEntry(string name, string value)
      {
         AdsPropertyEntry entry = new AdsPropertyEntry(name, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, default(ADS_PROPERTY_OPERATION_ENUM), new object[1]
         {
            value
         });
         this.PropertyList.SetEntryWithoutCloning(entry);
      }

      protected void InsertPropertyEntry(string name, int value)
      {
         AdsPropertyEntry entry = new AdsPropertyEntry(name, ADSTYPEENUM.ADSTYPE_INTEGER, default(ADS_PROPERTY_OPERATION_ENUM), new object[1]
         {
            (object) value
         });
         this.PropertyList.SetEntryWithoutCloning(entry);
      }

      /// <summary>
      /// Stored as the 16 bytes from Guid.ToByteArray, the same layout that SchemaGuid reads back
      /// through new Guid(byte[]).
      /// </summary>
      protected void InsertPropertyEntry(string name, Guid value)
      {
         AdsPropertyEntry entry = new AdsPropertyEntry(name, ADSTYPEENUM.ADSTYPE_OCTET_STRING, default(ADS_PROPERTY_OPERATION_ENUM), new object[1]
         {
            value.ToByteArray()
         });
         this.PropertyList.SetEntryWithoutCloning(entry);
      }
   }
}
