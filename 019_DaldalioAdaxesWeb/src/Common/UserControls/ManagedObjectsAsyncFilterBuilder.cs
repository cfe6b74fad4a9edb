using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Apm;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

using Interop = Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.Common.UserControls
{
   /// <summary>
   /// An async implementation of AsyncFilterBuilder for managed objects.
   /// </summary>
   public sealed class ManagedObjectsAsyncFilterBuilder : AsyncFilterBuilder
   {
      /// <summary>
      /// COM error code compared with the COMException ErrorCode to tell a missing schema property
      /// apart from other failures.
      /// </summary>
      private const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x80005004);

      private Interop.Adsi.IAdmTop targetObject;
      private IHttpContext context;

      /// <summary>
      /// Initializes a new instance of the <see cref="ManagedObjectsAsyncFilterBuilder"/> class.
      /// </summary>
      /// 
      /// <param name="targetObject">The target object.</param>
      public ManagedObjectsAsyncFilterBuilder(Interop.Adsi.IAdmTop targetObject, IHttpContext context)
      {
         if (targetObject == null)
         {
            throw new ArgumentNullException("targetObject");
         }

         if (context == null)
         {
            throw new ArgumentNullException("context");
         }

         this.targetObject = targetObject;
         // The caller's context is wrapped here, and every later call in this class uses the
         // wrapper.
         this.context = new CollectHttpContext(context);
      }

      #region AsyncFilterBuilder Members

      /// <summary>
      /// Starts the filter calculation: the target's adm-ManagedObjectsGuid values are read where
      /// the service knows that attribute; otherwise its adm-MemberOfGuid values, and the filter
      /// matches the objects managed by the target or by those it is a member of.
      /// </summary>
      public override IAsyncResult BeginBuildFilter(AsyncCallback callback, object state)
      {
         AsyncResult<string> localResult = new AsyncResult<string>(callback, state);
         GetInfoExDelegate handler = new GetInfoExDelegate(((Interop.Adsi.IADs)targetObject).GetInfoEx);

         if (DoesServiceSupportAdmManagedObjectsGuid())
         {
            handler.BeginInvoke(new object[] { "adm-ManagedObjectsGuid" }, 0,
               new AsyncCallback(GetInfoExComplete), new object[] { localResult, handler });
         }
         else
         {
            handler.BeginInvoke(new object[] { "adm-MemberOfGuid" }, 0,
               new AsyncCallback(GetInfoExLegacyServersComplete), new object[] { localResult, handler });
         }

         return localResult;
      }

      /// <summary>
      /// Ends the response-time filter calculation.
      /// </summary>
      /// 
      /// <param name="asyncResult">An System.IAsyncResult that represents an asynchronous request of filter calculation.</param>
      /// 
      /// <returns>
      /// The LDAP filter string the calculation resulted in.
      /// </returns>
      public override string EndBuildFilter(
         IAsyncResult asyncResult
         )
      {
         if (asyncResult == null)
         {
            throw new ArgumentNullException("asyncResult");
         }

         // Accepts only results produced by this builder; any other IAsyncResult fails the cast.
         AsyncResult<string> localResult = (AsyncResult<string>)asyncResult;
         // EndInvoke waits for completion and rethrows an exception stored by a completion
         // callback.
         return localResult.EndInvoke();
      }

      #endregion

      /// <summary>
      /// The schema is read from the nearest service only, so the answer reflects that service and
      /// not every server.
      /// </summary>
      private bool DoesServiceSupportAdmManagedObjectsGuid()
      {
         // To find out whether our service supports GUID attribute
         // we look the adm-ManagedObjectsGuid attribute up in the service schema
         Interop.Adsi.PersistentObjects.IAdmService nearestService =
            AdaxesServiceFactory.Instance.GetNearestService(context);
         try
         {
            AdsiSchemaHelper.GetPropertyByName(nearestService.Schema, "adm-ManagedObjectsGuid");
            return true;
         }
         catch (System.Runtime.InteropServices.COMException comException)
         {
            if (comException.ErrorCode != E_ADS_PROPERTY_NOT_FOUND)
            {
               // we don't catch any other errors here,
               // as they are completely unexpected
               throw;
            }

            return false;
         }
      }

      private delegate void GetInfoExDelegate(
         object propertyNames,
         int reserved
         );

      /// <summary>
      /// AsyncState carries the pending result at index 0 and the GetInfoEx delegate at index 1;
      /// the callback depends on this order.
      /// </summary>
      private void GetInfoExComplete(IAsyncResult asyncResult)
      {
         object[] objects = (object[])(asyncResult.AsyncState);

         AsyncResult<string> localResult = (AsyncResult<string>)objects[0];
         GetInfoExDelegate handler = (GetInfoExDelegate)objects[1];

         string filter;

         try
         {
            handler.EndInvoke(asyncResult);

            Interop.Adsi.Cache.IADsPropertyList properties =
               (Interop.Adsi.Cache.IADsPropertyList)targetObject;

            byte[][] guidValues =
               AdsiHelper.GetPropertyValues<byte[]>(properties, "adm-ManagedObjectsGuid");

            if (guidValues == null || guidValues.Length == 0)
            {
               // With no GUIDs stored, a filter that matches nothing is used, so an empty list
               // yields no objects rather than all of them.
               filter = "(!(objectClass=*))";
            }
            else
            {
               filter = FilterBuilder.CombineWithOr("objectGuid", guidValues);
            }
         }
         catch (Exception e)
         {
            localResult.SetAsCompleted(e, false);
            return;
         }

         localResult.SetAsCompleted(filter, false);
      }

      /// <summary>
      /// Builds a managedBy filter from the DNs of the server's parent containers and of the server
      /// itself.
      /// </summary>
      private void GetInfoExLegacyServersComplete(IAsyncResult asyncResult)
      {
         object[] objects = (object[])(asyncResult.AsyncState);

         AsyncResult<string> localResult = (AsyncResult<string>)objects[0];
         GetInfoExDelegate handler = (GetInfoExDelegate)objects[1];

         string filter;

         try
         {
            handler.EndInvoke(asyncResult);

            List<string> managerDNs = new List<string>();
            Interop.Adsi.Cache.IADsPropertyList properties =
               (Interop.Adsi.Cache.IADsPropertyList)targetObject;

            byte[][] memberGuidValues =
               AdsiHelper.GetPropertyValues<byte[]>(properties, "adm-MemberOfGuid");

            if (memberGuidValues != null)
            {
               // Get DNs of "parent" servers [adm-MemberOfGuid -> servers]
               IList<DirectoryObjectInfo> parentContainers = DirectoryObjectSearcher.SearchObjects(
                  memberGuidValues,
                  new string[] { "1.1" },
                  null,
                  context
               );

               foreach (var container in parentContainers)
               {
                  // Only paths that carry a distinguished name can be used in a managedBy match,
                  // so the others are skipped.
                  if (container.Path.PathType == AdsPathType.DN)
                  {
                     managerDNs.Add(container.Path.DN);
                  }
               }
            }

            // And check whether this server itself is a manager
            AdsPath targetObjectPath = new AdsPath(((Interop.Adsi.IADs)targetObject).ADsPath);
            if (targetObjectPath.PathType == AdsPathType.DN)
            {
               managerDNs.Add(targetObjectPath.DN);
            }

            if (managerDNs.Count == 0)
            {
               filter = "(!(objectClass=*))";
            }
            else
            {
               filter = FilterBuilder.CombineWithOr("managedBy", managerDNs);
            }
         }
         catch (Exception e)
         {
            localResult.SetAsCompleted(e, false);
            return;
         }

         localResult.SetAsCompleted(filter, false);
      }
   }
}
