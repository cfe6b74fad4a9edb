using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.ScheduledTasks;

using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Schema;

using Daldalio.Adaxes.Adsi.Search;

using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Utils;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi.Exceptions;

using Daldalio.Adaxes.Resources;
using NativeMethods = Daldalio.Adaxes.Interop.Win32Error;

namespace Daldalio.Adaxes.Adsi.Utils
{
   using Adsi;

   /// <summary>
   /// A utility class with static methods for work with objects in Adaxes Service database
   /// using the ADSI interface.
   /// </summary>
   internal static class AdsiHelper
   {
      #region Constants

      /// <summary>
      /// HRESULT that ADSI reports when a property is absent from the cache or the object; the
      /// getters below turn it into a default, null or false.
      /// </summary>
      private const int AdsPropertyNotFound = unchecked((int)0x8000500D);
      /// <summary>
      /// HRESULT that GetPropertyItemMask raises when no mask is set; GetPropertyMask maps it to 0.
      /// </summary>
      private const int AdsPropertyNotSet = unchecked((int)0x80005005);
      /// <summary>
      /// Win32 code that ends the ranged read loop in GetRangeValue when a range start lies past
      /// the last value.
      /// </summary>
      private const int ErrorDsOperationsError = 8224;
      /// <summary>
      /// Win32 code that, like ErrorDsServerDown, lets BindToObjectByGuidAndDomain fall back to a
      /// GUID-only bind.
      /// </summary>
      private const int ErrorDsUnavailable = 8207;
      private const int ErrorDsServerDown = 8250;
      /// <summary>
      /// Message id logged when the stored domain of a referenced object cannot be corrected.
      /// </summary>
      private const int ReferenceObjectDomainUpdateFailedMessageId = 1118;

      #endregion Constants

      #region Static methods

      /// <summary>
      /// Creates an Adaxes Service object in the specified parent container if it does not exist.
      /// </summary>
      /// <param name="parentAdsPath">An <see cref="AdsPath"/> object representing the parent
      /// container.</param>
      /// <param name="objectRdn">The relative distinguished name (RDN) of the Adaxes Service
      /// object.</param>
      /// <param name="objectType">The name of the Adaxes Service object type.</param>
      /// <param name="initialDescription">A description string to set in the Adaxes Service
      /// object attributes.</param>
      /// <returns>
      /// <b>true</b> if the object exists, otherwise <b>false</b>.
      /// </returns>
      public static bool EnsureObjectExists(AdsPath parentAdsPath, string objectRdn,
         string objectType, string initialDescription)
      {
         // The return value tells whether the object was already there, so false means "just
         // created", not "failed".
         if (!DoesObjectExist(parentAdsPath.CreateChildPath(objectRdn)))
         {
            // Binds non-pipelined with no client context, so the create runs outside any caller
            // context.
            IADsContainer parentContainer =
               (IADsContainer)AdmObjectBinder.BindToObject(parentAdsPath, null, false);
            IAdmTop newObject = (IAdmTop)parentContainer.Create(objectType, objectRdn);
            if (initialDescription != null)
            {
               newObject.Put("description", initialDescription);
            }
            // Nothing is written to the directory until SetInfo, so the description goes in with
            // the create.
            newObject.SetInfo();
            return false;
         }
         return true;
      }

      /// <summary>
      /// Creates an Adaxes Service object if it does not exist.
      /// </summary>
      /// <param name="path">An <see cref="AdsPath"/> object representing the object.</param>
      /// <param name="objectType">The name of the Adaxes Service object type.</param>
      /// <param name="initialDescription">A description string to set in the Adaxes Service
      /// object attributes.</param>
      /// <returns>
      /// <b>true</b> if the object exists, otherwise <b>false</b>.
      /// </returns>
      public static bool EnsureObjectExists(AdsPath path, string objectType,
         string initialDescription)
      {
         // Splits the DN into parent and leaf. For example "CN=Foo,CN=Bar,DC=x" gives parent
         // "CN=Bar,DC=x" and RDN "CN=Foo".
         DN ontologyDN = new DN(path.DN);
         AdsPath parentPath = new AdsPath(
            path.Namespace, path.Server, ontologyDN.Parent.ToString());
         return AdsiHelper.EnsureObjectExists(
            parentPath, ontologyDN.Leaf.ToString(), objectType, initialDescription);
      }

      /// <summary>
      /// Creates a container if it does not exist.
      /// </summary>
      /// <param name="path">An <see cref="AdsPath"/> object representing the container.</param>
      /// <param name="initialDescription">A description string to set in the container
      /// attributes.</param>
      /// <returns>
      /// <b>true</b> if the container exists, otherwise <b>false</b>.
      /// </returns>
      public static bool EnsureContainerExists(AdsPath path, string initialDescription)
      {
         return EnsureObjectExists(path, "container", initialDescription);
      }

      /// <summary>
      /// Ensures that the object has specified object class attached.
      /// </summary>
      /// <param name="admObject">An Adaxes object.</param>
      /// <param name="objectClassToAdd">An object class name.</param>
      public static void EnsureObjectClassAttached(IAdmObject admObject, string objectClassToAdd)
      {
         // Uses cached values; reloadValues is false, so a class added elsewhere since the last
         // load is not seen.
         ICollection objectClasses = GetAttributeValues<string>(
            admObject, "objectClass", false);
         // The foreach over a null collection would throw, so the object must have an objectClass
         // value.
         foreach (string objectClass in objectClasses)
         {
            if (StringComparer.OrdinalIgnoreCase.Equals(objectClass, objectClassToAdd))
            {
               return;
            }
         }

         // APPEND keeps the existing classes. SetInfoEx commits only objectClass, so other pending
         // changes stay uncommitted.
         admObject.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND,
            "objectClass", new object[] { objectClassToAdd });
         ((IAdmTop)admObject).SetInfoEx(new object[] { "objectClass" });
      }

      /// <summary>
      /// Deletes an entry from the directory, if it exists.
      /// </summary>
      /// <param name="entryPath">A <see cref="AdsPath"/> object representing the entry.</param>
      /// <returns>
      /// <b>true</b> if the object exists, otherwise <b>false</b>.
      /// </returns>
      public static bool DeleteEntryIfExist(AdsPath entryPath)
      {
         try
         {
            ((IADsDeleteOps)AdmObjectBinder.BindToObject(entryPath, null, false))
               .DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
            return true;
         }
         catch (COMException comEx)
         {
            // Only "no such object" means the entry did not exist; every other failure propagates.
            if (comEx.ErrorCode == ComHresult.FromWin32(NativeMethods.ERROR_DS_NO_SUCH_OBJECT))
            {
               return false;
            }
            else
            {
               throw;
            }
         }
      }

      /// <summary>
      /// Determines whether the specified object exists in the Adaxes Service database.
      /// </summary>
      /// <param name="path">An <see cref="AdsPath"/> object representing the object.</param>
      /// <returns>
      /// <b>true</b> if the object exists, otherwise <b>false</b>.
      /// </returns>
      public static bool DoesObjectExist(AdsPath path)
      {
         try
         {
            // Existence is tested by binding. Any error other than "no such object" propagates and
            // is not reported as false.
            AdmObjectBinder.BindToObject(path, null, false);
            return true;
         }
         catch (COMException comEx)
         {
            if (comEx.ErrorCode == ComHresult.FromWin32(NativeMethods.ERROR_DS_NO_SUCH_OBJECT))
            {
               return false;
            }
            else
            {
               throw;
            }
         }
      }

      /// <summary>
      /// Gets the class name of an Adaxes object.
      /// </summary>
      /// <param name="obj">An object that implements the <see cref="IADs"/> interface.</param>
      /// <returns>The object class name.</returns>
      public static string GetObjectClassName(this IADs obj)
      {
         ExceptionHelper.ThrowIfNull(obj, "obj");

         try
         {
            // Class can throw on an unusable binding; callers get null instead and must handle it.
            return obj.Class;
         }
         catch (COMException)
         {
            return null;
         }
      }

      /// <summary>
      /// Gets the object class from directory schema.
      /// </summary>
      /// <param name="obj">An <see cref="IAdmObject"/>.</param>
      /// <param name="suppressNotFoundError">Specifies whether not found error should be
      /// suppressed.</param>
      /// <returns>
      /// The <see cref="ObjectClass"/> object.
      /// </returns>
      /// <exception cref="DirectorySchemaItemNotFoundException">
      /// <paramref name="suppressNotFoundError"/> is <b>false</b> and the object class was not
      /// found in the directory schema.
      /// </exception>
      /// <exception cref="ArgumentNullException">
      /// <paramref name="obj"/> is <b>null</b>.
      ///</exception>
      public static ObjectClass GetObjectClass(IAdmObject obj, bool suppressNotFoundError = false)
      {
         string objectClassName = GetObjectClassName(obj);
         if (objectClassName == null)
         {
            if (suppressNotFoundError)
            {
               return null;
            }
            throw new DirectorySchemaItemNotFoundException();
         }
         // Backend objects use the backend server schema; all others use the service schema.
         var schema = (((IAdmTop)obj).DirectoryType == DirectoryType.None)
            ? ServerInfoFactory.GetBackendServerInfo().DirectorySchema
            : ServiceDirectorySchemaProvider.Schema;
         // TryGetObjectClass returns null for an unknown class, while GetObjectClass throws.
         return suppressNotFoundError
            ? schema.TryGetObjectClass(objectClassName)
            : schema.GetObjectClass(objectClassName);
      }

      /// <summary>
      /// Converts the object into a pipelined or non-pipelined version, as needed.
      /// </summary>
      /// <typeparam name="T">The type of object.</typeparam>
      /// <param name="obj">The object.</param>
      /// <param name="pipelined">Specifies whether the object version needed is
      /// pipelined.</param>
      /// <returns>The converted object or same object if the conversion is not needed.</returns>
      public static T GetPipelined<T>(this T obj, bool pipelined = true)
      {
         // A null input gives default(T), even when a non-null object was expected.
         if (obj == null)
         {
            return default(T);
         }
         // Any non-null object must implement IAdmObject; otherwise InvalidCastException is
         // thrown.
         IAdmObject iObj = obj as IAdmObject;
         if (iObj == null)
         {
            throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture,
               Strings.ErrorInvalidCastTemplate, obj.GetType(), typeof(IAdmObject)));
         }
         // Returns the same instance when no conversion is needed, so identity is kept in that
         // case.
         if (iObj.Pipelined == pipelined)
         {
            return obj;
         }
         // The round trip through object is needed because T is not constrained to IAdmObject.
         return pipelined
            ? (T)(object)iObj.AsPipelined()
            : (T)(object)iObj.AsNonPipelined();
      }

      /// <summary>
      /// Determines whether both references point to the same object.
      /// </summary>
      /// <remarks>
      /// An object can be referenced by both a <see cref="IADs"/> interface and a
      /// <see cref="IAdmObject"/> interface.
      /// </remarks>
      /// <param name="lhs">The first object to compare.</param>
      /// <param name="rhs">The second object to compare.</param>
      /// <returns>
      /// <b>true</b> if the object references both point to the same object, otherwise
      /// <b>false</b>.
      /// </returns>
      public static bool IsEqualObject(IADs lhs, IADs rhs)
      {
         if (lhs == null || rhs == null)
         {
            return false;
         }

         // Compares by ObjectGuid, so two different bindings of the same directory object count as
         // equal. Both arguments must cast to IAdmObject.
         return ((IAdmObject)lhs).ObjectInfo.ObjectGuid
            == ((IAdmObject)rhs).ObjectInfo.ObjectGuid;
      }

      /// <summary>
      /// Determines whether the underline object referenced within the specified object
      /// still exists.
      /// </summary>
      /// <remarks>
      /// Usually an object can not be realeased from memory until all it's references went
      /// out of scope. And object reference gets the invalid state when it's underline
      /// object gets deleted.
      /// </remarks>
      /// <param name="obj">The object to check.</param>
      /// <returns>
      /// <b>true</b> if the object under the reference is still exists, otherwise <b>false</b>.
      /// </returns>
      public static bool IsAlive(this IADs obj)
      {
         if (obj == null)
         {
            return false;
         }

         // Uses the non-pipelined form so Compare runs at once against the directory.
         IAdmObject admObj =
            GetPipelined<IAdmObject>(((IAdmObject)obj), false /* non-pipelined */);
         try
         {
            // Compare is used only as a cheap round trip; its result is ignored and only "no such
            // object" matters.
            admObj.Compare("objectClass", "top");
         }
         catch (COMException comEx)
         {
            if (comEx.ErrorCode == ComHresult.FromWin32(NativeMethods.ERROR_DS_NO_SUCH_OBJECT))
            {
               return false;
            }
            else
            {
               throw;
            }
         }
         return true;
      }

      /// <summary>
      /// Gets the GUID of the object schema, which is the GUID of it's class.
      /// </summary>
      /// <param name="obj">The object to get the schema GUID.</param>
      /// <returns>
      /// The GUID of the object schema. Returns <see cref="Guid.Empty"/> if the object does not
      /// contain schema GUID.
      /// </returns>
      public static Guid GetObjectSchemaGuid(IAdmObject obj)
      {
         // Objects addressed by a bare AdsPath get no schema GUID.
         if (GetPipelined(obj, false).ObjectInfo.Path.PathType == AdsPathType.RootDse)
         {
            return Guid.Empty;
         }

         string objClassName = GetObjectClassName(obj);
         if (string.IsNullOrEmpty(objClassName))
         {
            return Guid.Empty;
         }

         // Uses the service schema even for backend objects, unlike GetObjectClass; an unknown
         // class gives Guid.Empty.
         var objectClass = ServiceDirectorySchemaProvider.Schema.TryGetObjectClass(objClassName);
         return (objectClass == null) ? Guid.Empty : objectClass.Guid;
      }

      /// <summary>
      /// Merges two lists of attribute names.
      /// </summary>
      /// <param name="first">The array with the first part of attribute names.</param>
      /// <param name="second">The array with the second part of attribute names.</param>
      /// <returns>
      /// Merged array or <b>null</b> if both <paramref name="first"/> and
      /// <paramref name="second"/> are <b>null</b> or empty.
      /// </returns>
      public static string[] MergeAttributeNames(string[] first, params string[] second)
      {
         bool firstIsNullOrEmpty = first == null || first.Length == 0;
         bool secondIsNullOrEmpty = second == null || second.Length == 0;

         // Returns null, not an empty array, when both inputs are empty. Callers must treat null
         // as "no names".
         if (firstIsNullOrEmpty && secondIsNullOrEmpty)
         {
            //both are empty or null
            return null;
         }

         // With one input empty, the other array is returned as is, without copying and without
         // removing duplicates.
         if (firstIsNullOrEmpty)
         {
            //first is empty or null, return second
            return second;
         }

         if (secondIsNullOrEmpty)
         {
            //second is empty or null, return first
            return first;
         }

         // both arrays contain some items, we have to merge them

         var attrNames = new Dictionary<string, bool>(
            first.Length + second.Length, StringComparer.OrdinalIgnoreCase);

         foreach (string attrName in first)
         {
            // The first spelling seen wins, so names in first take priority over case variants in
            // second.
            if (!attrNames.ContainsKey(attrName))
            {
               attrNames.Add(attrName, false);
            }
         }

         foreach (string attrName in second)
         {
            if (!attrNames.ContainsKey(attrName))
            {
               attrNames.Add(attrName, false);
            }
         }

         var result = new string[attrNames.Count];
         // The key order is not guaranteed by Dictionary, so the result order must not be relied
         // on.
         attrNames.Keys.CopyTo(result, 0);

         return result;
      }

      /// <summary>
      /// Converts the ranged attribute name to its description.
      /// </summary>
      /// <param name="attributeName">
      /// The ranged attribute name, i.e. an attribute name with an attribute range part.
      /// </param>
      /// <returns>
      /// Attribute name without an attribute range part.
      /// </returns>
      public static string GetAttributeDescription(string attributeName)
      {
         return AttributeRange.ExtractAttributeName(attributeName);
      }

      /// <summary>
      /// Returns the value of multi-valued attribute that may contain a large number of
      /// values. ADSI does not allow retrieving such attributes unless a ranged attribute
      /// description is used. For more information see
      /// "Retrieving Large Multi-Valued Attributes" help article in ADSI help.
      /// </summary>
      /// <typeparam name="T">The type of multi-valued attribute value.</typeparam>
      /// <param name="obj">The object attribute is being retrieved from.</param>
      /// <param name="attrName">The name of attribute.</param>
      /// <returns>The value of the retrieved multi-valued attribute.</returns>
      public static T[] GetRangeValue<T>(this IAdmObject obj, string attrName)
      {
         // objectClass is read whole, without ranged retrieval.
         if (string.Compare(attrName, "objectClass",
            StringComparison.OrdinalIgnoreCase) == 0)
         {
            return AdsiConvert.ToArray<T>(obj.GetEx(attrName));
         }

         var result = new List<T>();

         uint rangeLowIndex = 0;
         // Ranges are inclusive, so 0-999 asks for 1000 values.
         uint rangeHighIndex = rangeLowIndex + 999; /*We know in advance that
                                                     we can retrieve only 1000
                                                     attribute values in one
                                                     request*/
         while (true)
         {
            var dataRange = $"{attrName};range={rangeLowIndex}-{rangeHighIndex}";
            try
            {
               // Loads only this range into the cache; GetEx then reads the values under the plain
               // attribute name.
               obj.GetInfoEx(new object[] { dataRange }, 0);
            }
            catch (COMException e)
            {
               // An operations error here means the start index is beyond the last value, for
               // example when the total is an exact multiple of 1000.
               if (e.ErrorCode
                   == ComHresult.FromWin32(ErrorDsOperationsError))
               {
                  break;
               }

               throw;
            }

            object[] rangedValues;
            try
            {
               rangedValues = (object[])obj.GetEx(attrName);
            }
            catch (COMException e)
            {
               // An attribute with no values at all stops the loop and gives an empty array.
               if (e.ErrorCode == AdsPropertyNotFound)
               {
                  break;
               }

               throw;
            }

            foreach (object o in rangedValues)
            {
               result.Add((T)o);
            }

            // A full page (more than 999 values) may mean more values remain. For example 2500
            // values are read as 0-999, 1000-1999, then 2000-2999 returns 500 and the loop stops.
            if (rangedValues.Length > 999)
            {
               rangeLowIndex = rangeHighIndex + 1;
               rangeHighIndex = rangeLowIndex + 999;
            }
            else
            {
               break;
            }
         }

         return result.ToArray();
      }

      /// <summary>
      /// Gets the name of the domain the object belongs to, determined by the directory
      /// partition of the object DN.
      /// </summary>
      /// <param name="objectDN">The DN of the object.</param>
      /// <returns>The definition of the domain where the object belongs.</returns>
      public static string GetObjectDomain(DN objectDN)
      {
         ExceptionHelper.ThrowIfNull(objectDN, "objectDN");

         DirectoryPartition dirPartition
            = DirectoryPartitionProvider.Instance.GetObjectPartition(objectDN);

         // A DN in no known partition falls back to a domain name built from its DC components.
         if (dirPartition == null)
         {
            return Transform.ExtractDomainNameFromDN(objectDN);
         }

         // Compares the exact type, so subclasses of ApplicationDirectoryPartition take the
         // standard-domain branch.
         if (dirPartition.GetType() != typeof(ApplicationDirectoryPartition))
         {
            // Standard domain
            return dirPartition.DnsRoot;
         }

         // AD LDS
         return ((ApplicationDirectoryPartition)dirPartition).SecurityReferenceDomain;
      }

      /// <summary>
      /// Gets the name of the domain the object belongs to, determined by the path of the
      /// object.
      /// </summary>
      /// <param name="objectPath">The Ads path of the object.</param>
      /// <returns>The definition of the domain where the object belongs.</returns>
      public static string GetObjectDomain(AdsPath objectPath)
      {
         ExceptionHelper.ThrowIfNull(objectPath, "objectPath");
         AdsPath adsPath;
         // These path types already carry a DN or a server and need no bind. Other types are
         // located first, which costs a directory round trip.
         if (objectPath.PathType == AdsPathType.DN
             || objectPath.PathType == AdsPathType.RootDse
             || objectPath.PathType == AdsPathType.DN)
         {
            // The most of the paths are already of that type
            adsPath = objectPath;
         }
         else
         {
            // Bind the object to find out it's path
            Search.AdmSearchResult admObj = AdmObjectLocator.Instance
               .Locate(objectPath, pipelined: false);

            adsPath = admObj.AdsPath;
         }

         // Only LDAP object paths are resolved through the DN. Other paths use the server's
         // domain, with an empty string when that is unknown.
         return (adsPath.PathType == AdsPathType.DN)
            ? GetObjectDomain(new DN(adsPath.DN))
            : ServerInfoFactory.GetServerInfo(adsPath.Server).DomainName ?? string.Empty;
      }

      /// <summary>
      /// Determines whether the specified DN is a domain or organizational domain DN.
      /// </summary>
      /// <param name="dn">The DN to check.</param>
      /// <returns>
      /// <b>true</b> if the <paramref name="dn"/> is a domain or organizational domain DN,
      /// otherwise <b>false</b>.
      /// </returns>
      public static bool IsDomainDN(DN dn)
      {
         // All() is true for a DN with no RDNs, so an empty DN counts as a domain DN.
         return dn != null && dn.Rdns.All(rdn => StringComparer.OrdinalIgnoreCase.Equals("dc", rdn.Type));
      }

      /// <summary>
      /// Gets the object forest information which is equal to the forest name of the domain
      /// obtained from calling <see cref="GetObjectDomain(DN)"/>.
      /// </summary>
      /// <param name="objectDN">The DN of the object.</param>
      /// <returns>The name of forest where the object belongs.</returns>
      public static string GetObjectForest(DN objectDN)
      {
         ExceptionHelper.ThrowIfNull(objectDN, "objectDN");
         return GetForestFromDomain(GetObjectDomain(objectDN));
      }

      /// <summary>
      /// Gets the object forest information which is equal to the forest name of the domain
      /// obtained from calling <see cref="GetObjectDomain(AdsPath)"/>.
      /// </summary>
      /// <param name="objectPath">The Ads path of the object.</param>
      /// <returns>The name of forest where the object belongs</returns>
      public static string GetObjectForest(AdsPath objectPath)
      {
         ExceptionHelper.ThrowIfNull(objectPath, "objectPath");
         return GetForestFromDomain(GetObjectDomain(objectPath));
      }

      /// <summary>
      /// Gets the object parent based on the path of the object.
      /// </summary>
      /// <param name="objectPath">The path of the object.</param>
      /// <returns>The <see cref="AdsPath"/> of the object parent.</returns>
      /// <exception cref="ArgumentNullException">
      /// <paramref name="objectPath"/> is <b>null</b>.
      /// </exception>
      public static AdsPath GetObjectParent(AdsPath objectPath)
      {
         if (objectPath == null)
         {
            throw new ArgumentNullException("objectPath");
         }

         AdsPath locatedPath = objectPath;
         // Also locates the object when the server is missing, since the parent path must carry
         // the server of the located object.
         if (locatedPath.PathType != AdsPathType.RootDse
            && locatedPath.PathType != AdsPathType.DN
            || (objectPath.Server == null))
         {
            // Bind the object to locate it in the directory and find out it's path
            locatedPath = AdmObjectLocator.Instance
               .Locate(objectPath, pipelined: false)
               .AdsPath;
         }

         switch (locatedPath.PathType)
         {
            // These path types carry no DN to walk up, so they have no parent.
            case AdsPathType.DN:
            case AdsPathType.RootDse:
               // No parent is resolved for paths of those types
               return null;
         }

         // Get the object parent
         DN parentDN = GetObjectParent(new DN(locatedPath.DN));
         // A null parent DN, for example for a partition root, gives a null path.
         return parentDN != null ? new AdsPath(locatedPath.Server, parentDN.ToString()) : null;
      }

      /// <summary>
      /// Gets the object parent based on the DN of the object.
      /// </summary>
      /// <param name="objectDN">The DN of the object.</param>
      /// <returns>The <see cref="DN"/> of the object parent.</returns>
      /// <exception cref="ArgumentNullException">
      /// <paramref name="objectDN"/> is <b>null</b>.
      /// </exception>
      public static DN GetObjectParent(DN objectDN)
      {
         ExceptionHelper.ThrowIfNull(objectDN, "objectDN");

         DirectoryPartition dirPartition
            = DirectoryPartitionProvider.Instance.GetObjectPartition(objectDN);

         // A partition root has no parent here, even though its DN has a parent part. A DN outside
         // every partition just drops its leaf.
         return dirPartition == null
            ? objectDN.Parent
            : (dirPartition.DN.Equals(objectDN) ? null : objectDN.Parent);
      }

      /// <summary>
      /// Gets the object partition DN based on the DN of the object.
      /// </summary>
      /// <param name="objectDN">The DN of the object.</param>
      /// <returns>The <see cref="DN"/> of the object partition.</returns>
      /// <exception cref="ArgumentNullException">
      /// <paramref name="objectDN"/> is <b>null</b>.
      /// </exception>
      public static DN GetObjectPartitionDN(DN objectDN)
      {
         ExceptionHelper.ThrowIfNull(objectDN, "objectDN");

         return DirectoryPartitionProvider.Instance
            .GetObjectPartition(objectDN)?.DN;
      }

      /// <summary>
      /// Gets the server name that hosts object partition based on the DN of the object.
      /// </summary>
      /// <param name="objectDN">The DN of the object.</param>
      /// <returns>The object partition host name obtained from Directory Partition Routing.</returns>
      /// <exception cref="ArgumentNullException">
      /// <paramref name="objectDN"/> is <b>null</b>.
      /// </exception>
      public static string GetObjectReplicaServerName(DN objectDN)
      {
         ExceptionHelper.ThrowIfNull(objectDN, "objectDN");

         return DirectoryPartitionProvider.Instance
            .GetObjectPartition(objectDN)?.GetBestHost();
      }

      /// <summary>
      /// Generates a new relative distinguished name (RDN).
      /// </summary>
      /// <param name="objectClassName">The object class name.</param>
      /// <returns>Generated RDN string.</returns>
      public static string GenerateRdn(string objectClassName)
      {
         var schema = ServiceDirectorySchemaProvider.Schema;
         ObjectClass objectClass = schema.GetObjectClass(objectClassName);
         // Looked up only so that an unknown RDN attribute throws; the result is not used.
         schema.GetAttributeType(objectClass.RdnAttribute.ItemName);

         // For now, GUID is sufficient. Note that AD LDS namingContexts might
         // be restricted to a few attributes only, which means that we cannot
         // use or see anything but those attributes.
         return objectClass.RdnAttribute.ItemName + "=" + Guid.NewGuid().ToString("D");
      }

      /// <summary>
      /// Gets the maximum size of the page of results that could be requested from the
      /// directory server by server info parameter.
      /// </summary>
      /// <param name="serverInfo">The information on the directory server. </param>
      /// <returns>The notional maximum number of objects that a page query will return.</returns>
      public static int GetServerMaxPageSize(IDirectoryServerInfo serverInfo)
      {
         return serverInfo.QueryPolicies.MaxPageSize;
      }

      /// <summary>
      /// Gets the maximum size of the page of results that could be requested from the
      /// directory server by server name.
      /// </summary>
      /// <param name="serverIdentifier">Identifier (host name or IP address) of the directory
      /// server.</param>
      /// <returns>The notional maximum number of objects that a page query will return.</returns>
      public static int GetServerMaxPageSize(string serverIdentifier)
      {
         if (serverIdentifier == null)
         {
            // 1000 is the default used when the server cannot be determined, as in the later
            // fallbacks.
            return 1000;
         }

         IDirectoryServerInfo serverInfo;
         try
         {
            // An unknown or unreachable server falls back to the default instead of throwing.
            serverInfo = ServerInfoFactory.GetServerInfo(serverIdentifier);
         }
         catch (COMException)
         {
            serverInfo = null;
         }
         catch (ArgumentException)
         {
            serverInfo = null;
         }

         if (serverInfo == null)
         {
            return 1000; //use Active Directory default one
         }

         return GetServerMaxPageSize(serverInfo);
      }

      /// <summary>
      /// Gets the maximum size of the page of results that could be requested from the
      /// directory server by the path of object on the server.
      /// </summary>
      /// <param name="path">The object path to get the information on the directory
      /// server.</param>
      /// <returns>The notional maximum number of objects that a page query will return.</returns>
      public static int GetServerMaxPageSize(AdsPath path)
      {
         if (path == null)
         {
            return 1000;
         }

         return GetServerMaxPageSize(path.Server);
      }

      /// <summary>
      /// Gets the object ancestors guids.
      /// </summary>
      /// <param name="obj">The object to get the ancestors.</param>
      /// <returns>An array of object ancestors guids or empty array if the object does not have
      /// one.</returns>
      public static object[] GetObjectAncestorGuids(IAdmObject obj)
      {
         IAdmObject parent;

         try
         {
            // A bound object reads Ancestors directly. An unbound one, or one whose entry is gone,
            // builds the list from its parent below.
            if (obj.ObjectInfo.Bound)
            {
               return (object[])((IAdmTop)obj).Ancestors;
            }
         }
         catch (COMException comEx)
         {
            // A missing Ancestors property means no ancestors.
            if (comEx.ErrorCode == AdsPropertyNotFound)
            {
               return Array.Empty<object>();
            }
            else if (comEx.ErrorCode !=
               ComHresult.FromWin32(NativeMethods.ERROR_DS_NO_SUCH_OBJECT))
            {
               throw;
            }
         }

         // unbound or unsaved object or parent does not exist
         parent = AdmObjectBinder.BindToParent(
            obj.ObjectInfo.Path,
            null,
            false,
            new[] { "objectGuid" });
         if (parent == null)
         {
            return Array.Empty<object>();
         }

         object[] parentAncestors;
         try
         {
            // The object's ancestors are its parent's GUID followed by the parent's own ancestors,
            // nearest first.
            parentAncestors = (object[])((IAdmTop)parent).Ancestors;
         }
         catch (COMException comEx)
         {
            if (comEx.ErrorCode == AdsPropertyNotFound)
            {
               parentAncestors = Array.Empty<object>();
            }
            else
            {
               throw;
            }
         }

         object[] result = new object[parentAncestors.Length + 1];
         // Index 0 is the immediate parent; IsObjectDescendant depends on this for one-level
         // scope.
         result[0] = parent.Get("objectGuid");
         parentAncestors.CopyTo(result, 1);
         return result;
      }

      /// <summary>
      /// Determines whether the specified object is a descendant of the specified ancestor.
      /// </summary>
      /// <param name="ancestorGuid">The GUID of the ancestor.</param>
      /// <param name="obj">The object to check.</param>
      /// <param name="scope">The search scope.</param>
      /// <returns>
      /// <b>true</b> if the specified object is a descendant of the specified ancestor, otherwise
      /// <b>false</b>.
      /// </returns>
      public static bool IsObjectDescendant(
         byte[] ancestorGuid, IAdmObject obj, ADS_SCOPEENUM scope)
      {
         byte[] objGuid = obj.ObjectInfo.ObjectGuid.ToByteArray();
         // Base scope and bound subtree scope count the object itself as a match. An unbound
         // object's GUID is not trusted for that.
         if (scope == ADS_SCOPEENUM.ADS_SCOPE_BASE
            || (scope == ADS_SCOPEENUM.ADS_SCOPE_SUBTREE && obj.ObjectInfo.Bound))
         {
            if (ByteArrayComparer.Default.Compare(ancestorGuid, objGuid) == 0)
            {
               return true;
            }

            if (scope == ADS_SCOPEENUM.ADS_SCOPE_BASE)
            {
               return false;
            }
         }

         object[] ancestorGuids = AdsiHelper.GetObjectAncestorGuids(obj);
         if (ancestorGuids.Length == 0)
         {
            return false;
         }

         if (scope == ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
         {
            // One-level scope matches only the immediate parent, at index 0.
            return ByteArrayComparer.Default.Compare((byte[])ancestorGuids[0], ancestorGuid) == 0;
         }

         if (scope == ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
         {
            foreach (byte[] guid in ancestorGuids)
            {
               if (ByteArrayComparer.Default.Compare(guid, ancestorGuid) == 0)
               {
                  return true;
               }
            }
         }

         return false;
      }

      /// <summary>
      /// Gets the object by GUID and domain located in the object attributes.
      /// </summary>
      /// <param name="obj">The object to get the attributes from.</param>
      /// <param name="attrName">The attribute that contains the object GUID.</param>
      /// <param name="objectDomainAttrName">The attribute that contains the object domain.</param>
      /// <returns>The <see cref="IAdmObject"/> based on the object GUID and domain attributes.
      /// </returns>
      public static IAdmTop GetObjectByGuidAndDomainAttributes(
         IAdmObject obj, string attrName, string objectDomainAttrName)
      {
         // Loads the GUID and domain attributes together in one request when the GUID is not
         // cached yet.
         if (!AdmPropertyList.IsEntryInCache((IADsPropertyList)obj, attrName))
         {
            obj.GetInfoEx(new object[] { attrName, objectDomainAttrName }, 0);
         }

         object[] values = (object[])obj.GetEx(attrName);
         // Assumes a 16-byte first value. A missing GUID attribute throws and is not turned into
         // null.
         Guid objectGuid = new Guid((byte[])values[0]);

         string objectDomain = null;
         try
         {
            values = (object[])obj.GetEx(objectDomainAttrName);
            objectDomain = (string)values[0];
         }
         catch (COMException comEx)
         {
            // A missing domain attribute leaves objectDomain null, so the bind uses the backend
            // server.
            if (comEx.ErrorCode != AdsPropertyNotFound)
            {
               // ignore absence of the attribute other passed the exception up the stack
               throw;
            }
         }

         return (IAdmTop)AdsiHelper.BindToObjectByGuidAndDomain(objectGuid, objectDomain,
            obj.ObjectInfo.Path, objectDomainAttrName, obj.ObjectInfo.ClientContext, obj.Pipelined);
      }

      /// <summary>
      /// Sets the object GUID and domain to the object attributes.
      /// </summary>
      /// <param name="obj">The object to set the attributes on.</param>
      /// <param name="value">The object to get the GUID and domain from.</param>
      /// <param name="attrName">The attribute to set the object GUID to.</param>
      /// <param name="objectDomainAttrName">The attribute to set the object domain to.</param>
      public static void SetObjectGuidAndDomainAttributes(
         IAdmObject obj, IAdmTop value, string attrName, string objectDomainAttrName)
      {
         Guid valueObjectGuid;
         string valueObjectDomain;
         if (value == null)
         {
            // A null reference is stored as an all-zero GUID with the domain cleared, and
            // BindToObjectByGuidAndDomain later reads that back as null.
            valueObjectGuid = Guid.Empty;
            valueObjectDomain = null;
         }
         else
         {
            IAdmObject nonPipelinedValue = ((IAdmObject)value).AsNonPipelined();
            valueObjectGuid = nonPipelinedValue.ObjectInfo.ObjectGuid;
            valueObjectDomain = AdsiHelper.GetObjectDomainName(nonPipelinedValue);
         }
         // Only Put is called here; the caller must commit with SetInfo.
         obj.Put(attrName, valueObjectGuid.ToByteArray());
         if (string.IsNullOrEmpty(valueObjectDomain))
         {
            // An empty domain clears the attribute instead of storing an empty string.
            obj.PutEx(
               ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR,
               objectDomainAttrName,
               null);
         }
         else
         {
            obj.Put(objectDomainAttrName, valueObjectDomain);
         }
      }

      /// <summary>
      /// Binds the specified AdmObject using the path, GUID and domain.
      /// </summary>
      /// <param name="objectGuid">The GUID of the object.</param>
      /// <param name="objectDomain">The domain name of the object.</param>
      /// <param name="objectPath">The path to the object.</param>
      /// <param name="objectDomainAttrName">The name of the object domain attribute.</param>
      /// <param name="context">The binding client context.</param>
      /// <param name="pipelined">
      /// A value indicating whether pipelined object is required.
      /// </param>
      /// <returns>
      /// An object bound using the GUID plus domain path, or, if that fails, using the GUID
      /// only.
      /// </returns>
      public static IAdmObject BindToObjectByGuidAndDomain(
         Guid objectGuid, string objectDomain, AdsPath objectPath, string objectDomainAttrName,
         ClientContext context, bool pipelined)
      {
         // An empty GUID means no reference and gives null without a directory call.
         if (objectGuid == Guid.Empty)
         {
            return null;
         }

         AdsPath guidAndDomainPath;
         // With no stored domain, the GUID is looked up on the backend server.
         if (objectDomain == null)
         {
            guidAndDomainPath = new AdsPath(
               "Adaxes", Backend.BackendInfo.Instance.Server, objectGuid);
         }
         else
         {
            guidAndDomainPath
               = new AdsPath("Adaxes", objectDomain, objectGuid);
         }

         IAdmObject boundObject;
         try
         {
            return AdmObjectBinder.BindToObject(guidAndDomainPath, context, pipelined);
         }
         catch (InvalidDomainException)
         {
            //path lookup not found because object's domain does not match the given one
         }
         catch (COMException comEx)
         {
            // These failures mean the stored domain is stale or unreachable, so the code retries
            // with a bind by GUID alone.
            if (comEx.ErrorCode == ComHresult.FromWin32(NativeMethods.ERROR_DS_NO_SUCH_OBJECT) ||
                comEx.ErrorCode == ComHresult.FromWin32(ErrorDsUnavailable) ||
                comEx.ErrorCode == ComHresult.FromWin32(ErrorDsServerDown))
            {
               //fall through
            }
            else
            {
               throw;
            }
         }

         // The GUID-only bind is not caught; if it also fails, the exception reaches the caller.
         boundObject = AdmObjectBinder.BindToObject(objectGuid, context, pipelined);

         //fix objectDomain attribute of the objectPath based on discovered object domain
         if (objectPath != null)
         {
            try
            {
               string discoveredObjectDomain = GetObjectDomainName(boundObject);

               // Binds the referring object again, so pending changes on the caller's own instance
               // are not committed here.
               var pathReferencedObject = AdmObjectBinder.BindToObject(
                  objectPath, null, false);

               if (string.IsNullOrEmpty(discoveredObjectDomain))
               {
                  pathReferencedObject.PutEx(
                     ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR,
                     objectDomainAttrName,
                     null);
               }
               else
               {
                  pathReferencedObject.Put(
                     objectDomainAttrName,
                     discoveredObjectDomain);
               }

               pathReferencedObject.SetInfo();
            }
            catch (COMException comEx)
            {
               if (comEx.ErrorCode == ComHresult.FromWin32(NativeMethods.ERROR_DS_NO_SUCH_OBJECT))
               {
                  // path is wrong, ignore error
               }
               else
               {
                  // Other update failures are only logged; the object already found is still
                  // returned.
                  Logger.Log(ReferenceObjectDomainUpdateFailedMessageId,
                     new object[] { objectPath, objectGuid },
                     new LogMessageOptions { Exception = comEx });
               }
            }
         }

         return boundObject;
      }

      /// <summary>
      /// Extracts a <b>DN</b> property from search results in a format that can be passed to
      /// <see cref="AdmObjectLocator.Locate"/> functions.
      /// </summary>
      /// <param name="searchResults">Search results to extract DNs from.</param>
      /// <returns>An array of DNs or <b>null</b> if there are no search results.</returns>
      public static object[] ExtractSearchResultDNs(ICollection<AdmSearchResult> searchResults)
      {
         // An empty collection gives null, not an empty array. A null collection throws.
         if (searchResults.Count == 0)
         {
            return null;
         }

         var dns = new object[searchResults.Count];
         int i = 0;
         foreach (var result in searchResults)
         {
            dns[i] = result.AdsPath.DN;
            ++i;
         }

         return dns;
      }

      /// <summary>
      /// Determines whether the attribute exists for the specified object.
      /// </summary>
      /// <remarks>
      /// This does not check schema, but the object.
      /// </remarks>
      /// <param name="admObject">The Adaxes Service object to check.</param>
      /// <param name="attributeName">Name of the attribute.</param>
      /// <returns>
      /// <b>true</b> if the attribute exists, otherwise <b>false</b>.
      /// </returns>
      public static bool DoesAttributeExist(this IAdmObject admObject, string attributeName)
      {
         try
         {
            // Reads from the cache, loading it if needed. Any error other than "property not
            // found" propagates.
            admObject.Get(attributeName);
            return true;
         }
         catch (COMException comEx)
         {
            if (comEx.ErrorCode != AdsPropertyNotFound)
            {
               throw;
            }
         }

         return false;
      }

      /// <summary>
      /// Gets the value of the attribute.
      /// </summary>
      /// <typeparam name="T">The type of the resulting attribute value.</typeparam>
      /// <param name="admObject">An Adaxes Service object to get the attribute value from.</param>
      /// <param name="attributeName">The name of the attribute.</param>
      /// <param name="defaultValue">
      /// An attribute value that is used if the attribute does not exist.
      /// </param>
      /// <param name="reloadValue">
      /// Specifies whether the value should be forcibly reloaded from the directory. Default value
      /// is <b>false</b>.
      /// </param>
      /// <returns>The attribute value if it exists, otherwise the default value.</returns>
      public static T GetAttributeValue<T>(
         this IAdmObject admObject, string attributeName, T defaultValue = default, bool reloadValue = false)
      {
         try
         {
            if (reloadValue)
            {
               // Resetting drops the cached item, so the following Get reads it from the directory
               // again.
               try
               {
                  ((IADsPropertyList)admObject).ResetPropertyItem(attributeName);
               }
               catch (COMException)
               {
                  //failure to reset the cached value is ignored
               }
            }
            // A direct cast; a value of another type throws InvalidCastException, which is not
            // caught here.
            return (T)admObject.Get(attributeName);
         }
         catch (COMException comEx)
         {
            if (comEx.ErrorCode == AdsPropertyNotFound)
            {
               return defaultValue;
            }

            throw;
         }
      }

      /// <summary>
      /// Gets the values of the attribute.
      /// </summary>
      /// <typeparam name="T">The multiply-valued type of values of the resulting attribute.
      /// </typeparam>
      /// <param name="admObject">Object containing the attribute.</param>
      /// <param name="attributeName">The attribute name.</param>
      /// <param name="reloadValues">
      /// Specifies whether the values should be forcibly reloaded from the directory. Default
      /// value is <b>false</b>.</param>
      /// <returns>
      /// An array of values of the attribute if it exists, otherwise <b>null</b>.
      /// </returns>
      public static T[] GetAttributeValues<T>(
         this IAdmObject admObject, string attributeName, bool reloadValues = false)
      {
         try
         {
            if (reloadValues)
            {
               try
               {
                  ((IADsPropertyList)admObject).ResetPropertyItem(attributeName);
               }
               catch (COMException)
               {
                  //failure to reset the cached values is ignored
               }
            }
            return AdsiConvert.ToArray<T>(admObject.GetEx(attributeName));
         }
         catch (COMException comEx)
         {
            if (comEx.ErrorCode == AdsPropertyNotFound)
            {
               return null;
            }

            throw;
         }
      }

      /// <summary>
      /// Gets the values of the attribute.
      /// </summary>
      /// <typeparam name="T">The type of the resulting values.</typeparam>
      /// <param name="propertyList">Object containing the attribute.</param>
      /// <param name="attributeName">The name of the attribute.</param>
      /// <returns>An array of the attribute values if it exists, otherwise <b>null</b>.</returns>
      public static T[] GetAttributeValues<T>(
         this IADsPropertyList propertyList, string attributeName)
      {
         try
         {
            T[] result = AdsPropertyEntry.ExtractRawValues<T>((IADsPropertyEntry)propertyList.Item(attributeName));
            // An entry with no values is reported as null, the same as a missing attribute.
            return (result.Length == 0) ? null : result;
         }
         catch (COMException comEx)
         {
            if (comEx.ErrorCode == AdsPropertyNotFound)
            {
               return null;
            }

            throw;
         }
      }

      /// <summary>
      /// Gets the attribute value.
      /// </summary>
      /// <typeparam name="T">The type of the resulting attribute value.</typeparam>
      /// <param name="propertyList">Object containing the attribute.</param>
      /// <param name="attributeName">The name of the attribute.</param>
      /// <param name="defaultValue">
      /// An attribute value that is used if the attribute does not exist.
      /// </param>
      /// <returns>The value of the attribute if it exists, otherwise the default value.</returns>
      public static T GetAttributeValue<T>(
         this IADsPropertyList propertyList, string attributeName, T defaultValue = default)
      {
         try
         {
            T[] result = AdsPropertyEntry.ExtractRawValues<T>((IADsPropertyEntry)propertyList.Item(attributeName));
            return (result.Length == 0) ? defaultValue : result[0];
         }
         catch (COMException comEx)
         {
            if (comEx.ErrorCode == AdsPropertyNotFound)
            {
               return defaultValue;
            }

            throw;
         }
      }

      /// <summary>
      /// Gets the value of the <b>Largeinteger</b> attribute as a long integer.
      /// </summary>
      /// <param name="admObject">An Adaxes Service object to get the attribute value from.</param>
      /// <param name="attributeName">An attribute name.</param>
      /// <returns>The value of the attribute as a long integer.</returns>
      public static long GetLargeIntegerValue(IAdmObject admObject, string attributeName)
      {
         IADsLargeInteger attributeValue = GetAttributeValue<IADsLargeInteger>(
            admObject, attributeName, null);

         // A missing value gives 0, so callers cannot tell it apart from a stored zero.
         return (attributeValue == null) ? 0 : AdsLargeInteger.ToInt64(attributeValue);
      }

      /// <summary>
      /// Gets the key-value pair values from the specified multiple-valued attribute. Each value
      /// of the attribute must be in 'KEY=VALUE' format. All values in the attribute without '='
      /// character will be used as dictionary keys with null value's.
      /// </summary>
      /// <param name="admObject">An object to get key value pair values from.</param>
      /// <param name="attributeName">The name of the multiply-valued attribute to be processed.
      /// </param>
      /// <returns>The dictionary which contains key value pairs.</returns>
      public static Dictionary<string, string> GetKeyValuePairValues(
         IAdmObject admObject, string attributeName)
      {
         var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
         string[] values = GetAttributeValues<string>(admObject, attributeName);
         if (values == null)
         {
            return result;
         }

         string key;
         string value;
         foreach (string item in values)
         {
            // Splits at the first '='. For example "a=b=c" gives key "a" and value "b=c", and
            // "flag" gives key "flag" with a null value.
            int indexOfEqualitySign = item.IndexOf('=');
            if (indexOfEqualitySign < 0)
            {
               key = item;
               value = null;
            }
            else
            {
               key = item.Substring(0, indexOfEqualitySign);
               value = item.Substring(indexOfEqualitySign + 1);
            }
            // Keys are case-insensitive and the first occurrence wins.
            if (!result.ContainsKey(key))
            {
               //ignore duplicated values
               result.Add(key, value);
            }
         }

         return result;
      }

      /// <summary>
      /// Sets the key:value pairs to the specified multiple-valued attribute. Each pair in the
      /// dictionary will be formatted like this: "key=value". If the value is <b>null</b>, only
      /// the key will be set into the attribute.
      /// </summary>
      /// <param name="admObject">An object to set key value pair values to .</param>
      /// <param name="attributeName">Name of the attribute.</param>
      /// <param name="values">A dictionary of key:value pairs.</param>
      public static void SetKeyValuePairValues(
         IAdmObject admObject, string attributeName, IDictionary<string, string> values)
      {
         var attributeValues = new List<object>(values.Count);
         foreach (KeyValuePair<string, string> property in values)
         {
            string attributeValue;
            // An empty value is written as the bare key, so "k=" read back gives a null value.
            if (string.IsNullOrEmpty(property.Value))
            {
               attributeValue = property.Key;
            }
            else
            {
               attributeValue = property.Key + "=" + property.Value;
            }

            attributeValues.Add(attributeValue);
         }

         // An empty dictionary passes null, which clears the attribute. Nothing is committed here.
         admObject.Put(attributeName,
            (attributeValues.Count == 0) ? null : attributeValues.ToArray());
      }

      /// <summary>
      /// Sets a string value to the specified attribute. If the value is <b>null</b> or empty
      /// string, the attribute will be cleared.
      /// </summary>
      /// <param name="admObject">An object to set the value to.</param>
      /// <param name="attributeName">A name of the attribute.</param>
      /// <param name="value">A string value to be set.</param>
      public static void SetStringValue(
         this IAdmObject admObject, string attributeName, string value)
      {
         if (string.IsNullOrEmpty(value))
         {
            // Turns an empty string into null so the attribute is cleared instead of set to an
            // empty string.
            value = null;
         }

         admObject.Put(attributeName, value);
      }

      /// <summary>
      /// Gets the value of the <b>GUID</b> attribute.
      /// </summary>
      /// <param name="admObject">An Adaxes Service object to get the attribute value from.</param>
      /// <param name="attributeName">The <b>GUID</b> attribute name.</param>
      /// <param name="reloadFromDirectory">
      /// Specifies whether the value should be forcibly reloaded from the directory.
      /// </param>
      /// <returns>The <b>GUID</b> retrieved from the attribute.</returns>
      public static Guid? GetGuidAttributeValue(
         this IAdmObject admObject, string attributeName, bool reloadFromDirectory = false)
      {
         byte[] rawAttributeValue = GetAttributeValue<byte[]>(
            admObject, attributeName, null, reloadFromDirectory);

         if (rawAttributeValue == null)
         {
            return null;
         }

         // A value that is not 16 bytes gives null instead of throwing.
         try
         {
            return new Guid(rawAttributeValue);
         }
         catch (ArgumentException)
         {
            return null;
         }
      }

      /// <summary>
      /// Gets the value of the <b>GUID</b> attribute.
      /// </summary>
      /// <param name="propertyList">An object property list that represents the Adaxes Service
      /// object to get the attribute value from.</param>
      /// <param name="attributeName">The <b>GUID</b> attribute name.</param>
      /// <returns>The <b>GUID</b> retrieved from the attribute.</returns>
      public static Guid? GetGuidAttributeValue(this IADsPropertyList propertyList,
         string attributeName)
      {
         byte[] rawAttributeValue = GetAttributeValue<byte[]>(
            propertyList, attributeName, null);

         // Unlike the overload above, a value of the wrong length throws here.
         return (rawAttributeValue == null) ? null : new Guid(rawAttributeValue);
      }

      /// <summary>
      /// Gets the value of the <b>SID</b> attribute.
      /// </summary>
      /// <param name="admObject">An Adaxes Service object to get the attribute value from.</param>
      /// <param name="attributeName">The <b>SID</b> attribute name.</param>
      /// <param name="reloadFromDirectory">
      /// Specifies whether the value should be forcibly reloaded from the directory.
      /// </param>
      /// <returns>The <b>SID</b> retrieved from the attribute.</returns>
      public static Sid GetSidAttributeValue(
         this IAdmObject admObject, string attributeName, bool reloadFromDirectory = false)
      {
         byte[] attributeValue = GetAttributeValue<byte[]>(
            admObject, attributeName, null, reloadFromDirectory);

         return attributeValue == null ? null : new Sid(attributeValue, 0);
      }

      /// <summary>
      /// Gets the value of the <b>SID</b> attribute.
      /// </summary>
      /// <param name="propertyList">An object property list that represents the Adaxes Service
      /// object to get the attribute value from.</param>
      /// <param name="attributeName">The <b>SID</b> attribute name.</param>
      /// <returns>The <b>SID</b> retrieved from the attribute.</returns>
      public static Sid GetSidAttributeValue(this IADsPropertyList propertyList,
         string attributeName)
      {
         byte[] attributeValue = GetAttributeValue<byte[]>(
            propertyList, attributeName, null);

         return attributeValue == null ? null : new Sid(attributeValue, 0);
      }

      /// <summary>
      /// Removes a specified property from the property list.
      /// </summary>
      /// <param name="propertyList">The list of object properties from which the object should be
      /// deleted.</param>
      /// <param name="propertyName">The name of the property to be deleted.</param>
      public static void RemoveProperty(IADsPropertyList propertyList, string propertyName)
      {
         try
         {
            propertyList.ResetPropertyItem(propertyName);
         }
         catch (COMException comEx)
         {
            // Resetting an item that is not cached is not an error.
            if (comEx.ErrorCode != AdsPropertyNotFound)
            {
               throw;
            }
         }
      }

      /// <summary>
      /// Ensures that all properties from the array are in the object property cache.
      /// </summary>
      /// <remarks>
      /// Actual update of the property cache is performed via <see cref="IADs.GetInfoEx"/>.
      /// </remarks>
      /// <seealso cref="AdmPropertyList.IsEntryInCache"/>
      /// <seealso cref="IADs.GetInfoEx"/>
      /// <param name="obj">The object.</param>
      /// <param name="props">The collection of properties the presence of which is required.
      /// </param>
      public static void EnsureAllPropertiesInCache(
         IAdmObject obj, IEnumerable<string> props)
      {
         var objAsPropertyList = (IADsPropertyList)obj;

         List<string> missingProps = null;
         foreach (var prop in props)
         {
            // Only properties missing from the cache are fetched, and all in one request; none at
            // all means no call.
            if (!AdmPropertyList.IsEntryInCache(objAsPropertyList, prop))
            {
               if (missingProps == null)
               {
                  missingProps = new List<string>();
               }

               missingProps.Add(prop);
            }
         }

         if (missingProps != null)
         {
            // GetInfoEx takes the names as an array.
            obj.GetInfoEx(missingProps.ToArray(), 0);
         }
      }

      /// <summary>
      /// Gets the property mask for the specified attribute. If the attribute does not exist,
      /// returns 0.
      /// </summary>
      /// <param name="propertyList">The attribute container.</param>
      /// <param name="propertyName">The name of the attribute.</param>
      /// <returns>The property mask of the attribute.</returns>
      public static int GetPropertyMask(IAdmPropertyList propertyList, string propertyName)
      {
         try
         {
            return propertyList.GetPropertyItemMask(propertyName);
         }
         catch (COMException comEx)
         {
            if (comEx.ErrorCode != AdsPropertyNotSet)
            {
               throw;
            }

            return 0;
         }
      }

      /// <summary>
      /// Determines whether the account, that have the specified ADSI object binding has expired.
      /// </summary>
      /// <param name="admObject">An ADSI object binding that represents the Adaxes Service user
      /// object.</param>
      /// <returns>
      /// <b>true</b> if the account has expired, otherwise <b>false</b>.
      /// </returns>
      public static bool IsAccountExpired(IADs admObject)
      {
         try
         {
            return IsAccountExpired(AdsLargeInteger.ToInt64(
               (IADsLargeInteger)admObject.Get("accountExpires")));
         }
         catch (COMException comEx)
         {
            //skip attribute not found exceptions, the default value is infinity - not expired.
            if (comEx.ErrorCode == AdsPropertyNotFound)
            {
               return false;
            }

            throw;
         }
      }

      /// <summary>
      /// Determines whether the account has expired by account expiration time.
      /// </summary>
      /// <param name="accountExpiresValue"> The account expiration time.</param>
      /// <returns>
      /// <b>true</b> if account is expired, otherwise <b>false</b>.
      /// </returns>
      public static bool IsAccountExpired(long accountExpiresValue)
      {
         // The never, unspecified and -1 markers all mean no expiry.
         if (AdsLargeInteger.IsNever(accountExpiresValue)
            || AdsLargeInteger.IsUnspecified(accountExpiresValue)
            || accountExpiresValue == -1)
         {
            return false;
         }

         try
         {
            // Compared with local time, so AdsiConvert.ToDateTime must return local time for the
            // result to be right.
            return AdsiConvert.ToDateTime(accountExpiresValue) < DateTime.Now;
         }
         catch (ArgumentException)
         {
            //incorrect accountExpires attribute value.
            return false;
         }
      }

      /// <summary>
      /// Determines whether the object that have the specified object DN is managed by
      /// the specified Adaxes user.
      /// </summary>
      /// <param name="managedByDN">An object DN.</param>
      /// <param name="user">An Adaxes user.</param>
      /// <returns>
      /// <b>true</b> if the object is managed by the specified user, otherwise <b>false</b>.
      /// </returns>
      public static bool IsObjectOwner(string managedByDN, AdmObjectWithParentGroups user)
      {
         if (user == null)
         {
            return false;
         }

         if (string.IsNullOrEmpty(managedByDN))
         {
            return false;
         }

         // A match by DN avoids a bind. The comparison uses DN string rules.
         if (DN.StringComparer.Equals(managedByDN, user.AdmObject.ObjectInfo.Path.DN))
         {
            return true;
         }

         // The null server lets the service pick one. An owner that no longer exists means "not
         // the owner".
         AdsPath path = new AdsPath("Adaxes", null, managedByDN);
         IAdmObject owner;
         try
         {
            owner = AdmObjectBinder.BindToObject(path, null, false);
         }
         catch (COMException comEx)
         {
            if (comEx.ErrorCode == ComHresult.FromWin32(NativeMethods.ERROR_DS_NO_SUCH_OBJECT))
            {
               return false;
            }

            throw;
         }

         // Ownership through a group counts: the owner may be the user or one of the user's parent
         // groups.
         return user.IsSameObjectOrParentGroup(owner);
      }

      /// <summary>
      /// Gets the user name as in Kerberos.
      /// </summary>
      /// <param name="user">The user to get name of.</param>
      /// <returns>The user name as in Kerberos.</returns>
      /// <exception cref="ArgumentNullException">
      /// <paramref name="user"/> is <b>null</b>.
      /// </exception>
      public static string GetUsernameWithDomainName(IAdmObject user)
      {
         if (user == null)
         {
            throw new ArgumentNullException("user");
         }

         object[] attrs = { "userPrincipalName", "sAMAccountName" };
         // Loads both names in one request, since either one may be used.
         user.GetInfoEx(attrs, 0);

         var userAsPropertyList = (IADsPropertyList)user;
         try
         {
            // userPrincipalName is used first when it is set.
            string value = AdsiHelper.GetAttributeValue(userAsPropertyList,
               "userPrincipalName", string.Empty);
            if (!string.IsNullOrEmpty(value))
            {
               return value;
            }
         }
         catch (COMException comEx)
         {
            if (comEx.ErrorCode != AdsPropertyNotFound)
            {
               throw;
            }
         }

         string userName = AdsiHelper.GetAttributeValue(userAsPropertyList,
            "sAMAccountName", string.Empty);
         if (string.IsNullOrEmpty(userName))
         {
            return string.Empty;
         }

         // Without a UPN, the name is built from sAMAccountName and the domain taken from the
         // user's DN.
         string domain = Transform.ExtractDomainNameFromDN(user.ObjectInfo.DN);
         return PrincipalCracker.ToKerberosStyleName(userName, domain);
      }

      /// <summary>
      /// Clones the specified Adaxes Service object.
      /// </summary>
      /// <param name="admObject">Am Adaxes Service object to be cloned.</param>
      /// <returns>
      /// A cloned Adaxes Service object.
      /// </returns>
      public static IAdmObject CloneAdmObject(IAdmObject admObject)
      {
         ICloneable cloneableAdmObject = admObject as ICloneable;
         if (cloneableAdmObject == null)
         {
            // A non-cloneable object is returned as is, so the caller may get a shared instance.
            return admObject;
         }

         return (IAdmObject)cloneableAdmObject.Clone();
      }

      /// <summary>
      /// Gets all the owners of the specified Adaxes Service object.
      /// </summary>
      /// <param name="admObject">Am Adaxes Service object.</param>
      /// <param name="clientContext">The binding <see cref="ClientContext"/>.</param>
      /// <param name="pipelined">Specifies whether pipelined object is required.</param>
      /// <param name="requiredAttributes">The required attributes to be retrieved.</param>
      /// <returns>
      /// The list of objects that represents Adaxes Service Users that own the specified object.
      /// </returns>
      public static IList<IAdmObject> GetObjectOwners(
         IAdmObject admObject, ClientContext clientContext, bool pipelined,
         string[] requiredAttributes)
      {
         // Works on a non-pipelined view so the attribute reads below happen at once.
         admObject = GetPipelined(admObject, false);

         var owners = new List<string>();

         string managedBy = GetAttributeValue<string>(admObject, "managedBy", null);
         if (!string.IsNullOrEmpty(managedBy))
         {
            owners.Add(managedBy);
         }

         string[] admManagedByList = GetAttributeValues<string>(admObject, "adm-ManagedByList");
         if (!admManagedByList.IsNullOrEmpty())
         {
            owners.AddRange(admManagedByList);
         }

         var ownerPaths = new List<AdsPath>(owners.Count);
         foreach (string owner in owners)
         {
            var domain = GetObjectDomain(new DN(owner));
            // Owners in domains the service does not manage are dropped silently.
            if (ManagedDomainServices.IsManagedDomain(domain))
            {
               ownerPaths.Add(new AdsPath(domain, owner));
            }
         }

         if (ownerPaths.Count == 0)
         {
            // Returns an empty array and skips the bind call; the array is fixed-size.
            return Array.Empty<IAdmObject>();
         }

         return AdmObjectBinder.BindToObjects(
            ownerPaths, clientContext, pipelined, requiredAttributes);
      }

      /// <summary>
      /// Generates an random cryptographic key which will contain only characters from the valid range.
      /// </summary>
      /// <param name="keyLength">Length of the key to be generated.</param>
      /// <returns>Generated cryptographic key as a string.</returns>
      public static string GenerateRandomKey(int keyLength)
      {
         var validChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz-_";
         var key = new char[keyLength];
         // One random byte per character. 256 is a multiple of 64, so byte % 64 picks each
         // character with equal chance; the alphabet must keep exactly 64 characters.
         var randBytes = RandomNumberGenerator.GetBytes(keyLength);

         for (var i = 0; i < keyLength; ++i)
         {
            key[i] = validChars[randBytes[i] % (validChars.Length)];
         }

         return new string(key);
      }

      /// <summary>
      /// Converts special DN (DN with a binary component) to a regular DN.
      /// </summary>
      /// <param name="dn">DN to convert.</param>
      /// <returns>DN converted to a regular DN or <b>null</b> if the DN cannot be converted (we
      /// use LDAP method to convert special DN to regular and it does not guarantee that the DN
      /// will be converted, e.g. if the object does not exist).</returns>
      public static string ConvertToRegularDN(string dn)
      {
         // A DN with no binary component is returned unchanged without binding.
         if (!DN.IsSpecial(dn))
         {
            // DN is already regular
            return dn;
         }

         try
         {
            // Bind to the DN to be converted
            var admObj = AdmObjectBinder.BindToObject(
               new AdsPath("Adaxes:", null, dn), pipelined: false);

            // Return the converted DN (more precisely, what the AD returned)
            return admObj.ObjectInfo.DN.ToString();
         }
         catch (COMException ex) when
            (ex.ErrorCode == ComHresult.FromWin32(NativeMethods.ERROR_DS_NO_SUCH_OBJECT))
         {
         }

         return null;
      }

      internal static ClientContext CreateUserClientContext(IAdmObject user)
      {
         if (user == null)
         {
            throw new ArgumentNullException("user");
         }

         // Scheduled tasks get a task context instead of one built from user attributes.
         if (string.Equals("adm-ScheduledTask", ((IADs)user).Class, StringComparison.InvariantCultureIgnoreCase))
         {
            return AdmScheduledTaskHelper.CreateTaskClientContext(user);
         }

         string fullUserName = GetUsernameWithDomainName(user);
         // Without a logon name or SID no context can be built, so null is returned.
         if (string.IsNullOrEmpty(fullUserName))
         {
            return null;
         }

         byte[] userSidData = GetAttributeValue<byte[]>(user, "objectSid", null);
         if (userSidData == null)
         {
            return null;
         }

         Sid userSid = new Sid(userSidData, 0);
         AccessToken userAccessToken = AccessTokenFactory.Instance.GetAccessToken(userSid);

         // The context is marked as coming from localhost, uses default authentication flags and
         // takes the service's local time zone.
         return new ClientContext(fullUserName, userAccessToken, "localhost",
            default(ADS_AUTHENTICATION_ENUM), TimeZoneInfo.Local);
      }

      public static string BuildAttributeNameWithRange(string attributeName, int low, int high)
      {
         // Invariant culture keeps the numbers in plain digits, for example "member;range=0-999".
         return string.Format(CultureInfo.InvariantCulture,
            "{0};range={1}-{2}", attributeName, low, high);
      }

      public static string ConvertSidToDN(byte[] sidBytes)
      {
         return ConvertSidToDN(new Sid(sidBytes, 0));
      }

      public static string ConvertSidToDN(Sid sid)
      {
         AdmSearchResult adSearchResult = InterForestQueries.GetObjectBySid(sid,
            null, DirectoryTypes.OnPremise, false, true);
         // A SID not found in Active Directory is returned as a formatted SID string instead of a
         // DN.
         if (adSearchResult == null)
         {
            return AdsPath.FormatSid(sid);
         }

         return adSearchResult.AdsPath.DN;
      }

      internal static AdsPropertyEntry ConvertEntryValuesToCorrectType(
            AdsPropertyEntry source, IPropertySyntaxDetector syntaxDetector)
      {
         // An entry with no values is returned unchanged, since there is no first value to take a
         // type from.
         object[] values = source.ExtractRawValues<object>(useCloning: true);
         if (values.Length == 0)
         {
            return source;
         }

         Syntax proposedSyntax = syntaxDetector.DetectSyntax(source.Name);
         object[] converted = new object[values.Length];
         for (int n = 0; n < values.Length; n++)
         {
            try
            {
               // Any value that fails to convert is kept as it is, so the array may hold mixed
               // types.
               converted[n] = proposedSyntax.FromAny(values[n], LocalizationContext.Current);
            }
            catch (Exception)
            {
               converted[n] = values[n];
            }
         }

         // The ADS type of the whole entry comes from the first converted value only.
         ADSTYPEENUM type = AdsType.GetAdsType(converted[0]).Type;

         return new AdsPropertyEntry(source.Name, type, source.ControlCode, converted);
      }

      private static string GetObjectDomainName(IAdmObject obj)
      {
         return ServerInfoFactory.GetServerInfo(obj.ObjectInfo.Path.Server).DomainName;
      }

      /// <summary>
      /// Gets the forest name from the specified domain.
      /// </summary>
      /// <param name="objectDomain">
      /// The domain name. It can be managed by Adaxes or not.
      /// </param>
      /// <returns>
      /// Managed forest name, the domain name itself if it names a managed forest, otherwise
      /// <b>null</b>.
      /// </returns>
      private static string GetForestFromDomain(string objectDomain)
      {
         // A missing domain gives an empty string, while an unknown domain gives null.
         if (string.IsNullOrEmpty(objectDomain))
         {
            return string.Empty;
         }

         ManagedDomain dom;
         // A domain that is not operating is not used for its forest; it then counts only when it
         // names a managed forest itself.
         if (ManagedDomainServices.TryGetManagedDomain(objectDomain, out dom)
            && dom.Status.IsOperating)
         {
            return dom.ForestName;
         }

         if (ManagedDomainServices.IsManagedForest(objectDomain))
         {
            return objectDomain;
         }

         return null;
      }

      /// <summary>
      /// Gets the adm-ObjectID of a configuration object. A missing ID is generated and stored
      /// when <paramref name="generateIfEmpty"/> is set; otherwise the COM error propagates.
      /// </summary>
      internal static Guid GetConfigObjectId(IADs obj, bool generateIfEmpty)
      {
         if (obj == null)
            throw new ArgumentNullException("obj");

         IAdmTop adm = (IAdmTop)GetPipelined(obj, false);
         try
         {
            return new Guid((byte[])((IADs)adm).Get("adm-ObjectID"));
         }
         catch (COMException ex)
         {
            // A missing ID is generated only when generateIfEmpty is set; any other error, or
            // a missing ID without the flag, propagates.
            if (ex.ErrorCode != AdsPropertyNotFound || !generateIfEmpty)
               throw;
         }

         // A plain container first gets the auxiliary class attached, so that the ID attribute
         // can be stored on it.
         if (StringComparer.OrdinalIgnoreCase.Equals(adm.Class, "container"))
            EnsureConfigObjectWithIDObjectClassIsAttached(adm);

         Guid newGuid = Guid.NewGuid();
         ((IADs)adm).Put("adm-ObjectID", newGuid.ToByteArray());
         // Only the ID attribute is committed, leaving other pending changes on the object
         // unsaved.
         adm.SetInfoEx(new object[] { "adm-ObjectID" });
         return newGuid;
      }

      /// <summary>
      /// Finds the configuration object of the given category with the given adm-ObjectID under
      /// a well-known container.
      /// </summary>
      /// <exception cref="DirectoryObjectNotFoundException" />
      public static AdmSearchResult FindConfigObjectById(Guid objectId, string objectCategory,
         string wellKnownContainerAlias)
      {
         ExceptionHelper.ThrowIfNullOrEmpty(wellKnownContainerAlias, "wellKnownContainerAlias");
         ExceptionHelper.ThrowIfNullOrEmpty(objectCategory, "objectCategory");

         string filter = "(&(objectCategory=" + objectCategory + ")(adm-ObjectID=" +
            Transform.ToRfc2254HexString(objectId.ToByteArray()) + "))";

         var objectsSearcher = new DirectorySearcher(null, false);
         objectsSearcher.SearchParameters.BaseObjectPath =
            Backend.BackendInfo.Current.GetWellKnownContainerPath(wellKnownContainerAlias);
         objectsSearcher.SearchParameters.Filter = filter;
         objectsSearcher.SearchParameters.PageSize = GetServerMaxPageSize(Backend.BackendInfo.Current.Server);
         objectsSearcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
         objectsSearcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
         // Only the first match is returned; if there are none,
         // DirectoryObjectNotFoundException is thrown.
         foreach (AdmSearchResult item in objectsSearcher)
            return item;

         throw new DirectoryObjectNotFoundException();
      }

      private static void EnsureConfigObjectWithIDObjectClassIsAttached(IAdmTop obj)
      {
         IAdmTop adm = GetPipelined(obj, false);
         bool objectClassExists = false;
         try
         {
            foreach (string value in (object[])((IADs)adm).GetEx("objectClass"))
            {
               if (StringComparer.OrdinalIgnoreCase.Equals("adm-ConfigObjectWithId", value))
               {
                  objectClassExists = true;
                  break;
               }
            }
         }
         catch (COMException ex)
         {
            if (ex.ErrorCode != AdsPropertyNotFound)
               throw;
         }
         if (!objectClassExists)
         {
            ((IADs)adm).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, "objectClass",
               new object[] { "adm-ConfigObjectWithId" });
            adm.SetInfoEx(new object[] { "objectClass" });
         }
      }

      #endregion Static methods
   }
}
