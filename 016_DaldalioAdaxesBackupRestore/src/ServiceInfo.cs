/*
 * Describes the local service for the backup and restore commands: its version, default
 * administrator SID, backend instance, schema and whether it runs stand-alone. The private
 * constructor loads the backend schema from the service and then checks the backend topology,
 * leaving IsStandAlong null when that check fails. WaitUntilServiceReady blocks while the service
 * is still starting up and reports progress through an optional callback. The default
 * administrator SID comes from the account the Windows service runs under, and if that cannot be
 * read it falls back to the init file reader.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.ServerInfo;
using System.DirectoryServices.Protocols;
using Daldalio.Adaxes.BackupRestore.Resources;
using System.ServiceProcess;
using Daldalio.Adaxes.Ldap;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Configuration;
using System.Net;
using Daldalio.Adaxes.BackupRestore.Interop;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.BackupRestore
{
   public partial class ServiceInfo
   {
      public const string AdaxesServiceName = "Daldalio Adaxes Service";
      private const string ServiceFileName = "Daldalio.Adaxes.Service.dll";

      /// <summary>
      /// At most one wait message is sent, chosen by the status at entry; OnStart and OnFinish are
      /// always called when a callback is given.
      /// </summary>
      public static void WaitUntilServiceReady(IAdmService service, IWaitServiceReadyCallback callBack)
      {
         if (service == null)
         {
            throw new ArgumentNullException("service");
         }

         if (service.Status == Daldalio.Adaxes.Interop.Adsi.ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_INITIALIZING)
         {
            if (callBack != null)
            {
               callBack.OnMessage(Strings.WaitInitialization);
            }
         }
         else if (service.Status == Daldalio.Adaxes.Interop.Adsi.ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_REPLICATING)
         {
            if (callBack != null)
            {
               callBack.OnMessage(Strings.WaitReplication);
            }
         }
         else if (service.Status == Daldalio.Adaxes.Interop.Adsi.ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_WAITINGAUTH)
         {
            if (callBack != null)
            {
               callBack.OnMessage(Strings.WaitAuthentication);
            }
         }
         if (callBack != null)
         {
            callBack.OnStart();
         }
         // Polls once per second for as long as the status is initializing, replicating or waiting
         // for authentication, with no time limit; the status property is read again on each pass.
         while (service.Status == Daldalio.Adaxes.Interop.Adsi.ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_INITIALIZING ||
            service.Status == Daldalio.Adaxes.Interop.Adsi.ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_REPLICATING ||
            service.Status == Daldalio.Adaxes.Interop.Adsi.ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_WAITINGAUTH)
         {
            System.Threading.Thread.Sleep(new TimeSpan(0, 0, 1));
         }
         if (callBack != null)
         {
            callBack.OnFinish();
         }
      }

      public static string ServiceConfigFilePath
      {
         get
         {
            // Built from the application base directory, the same directory
            // OpenServiceConfiguration uses.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Daldalio.Adaxes.Service.dll.config");
         }
      }

      public static System.Configuration.Configuration OpenServiceConfiguration()
      {
         // OpenExeConfiguration is given the DLL path and opens its matching .config file, the
         // file named in ServiceConfigFilePath.
         return ConfigurationManager.OpenExeConfiguration(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ServiceFileName));
      }

      #region Fields

      private readonly AdamInfo backendInfo;
      private readonly Version serviceVersion;
      private readonly Sid defaultServiceAdministratorSid;
      private readonly bool? isStandAlong;
      private readonly IAdmService service;
      private readonly IDirectorySchema backendSchema;

      #endregion

      #region Constructors

      private ServiceInfo(Version serviceVersion, Sid defaultServiceAdministratorSid, AdamInfo backendInfo, IAdmService service)
      {
         this.serviceVersion = serviceVersion;
         this.defaultServiceAdministratorSid = defaultServiceAdministratorSid;
         this.backendInfo = backendInfo;
         this.service = service;

         // The schema is fetched from the service and then initialized with the service as its
         // context; both calls must succeed or construction fails.
         IServiceDirectorySchemaProvider schemaProvider = AdmServiceSchema.GetServiceSchemaProvider(this.service);
         this.backendSchema = schemaProvider.GetBackendSchema();
         (this.backendSchema as IDirectorySchemaInternal).InitAfterDeserialization(this.service as IAdmServiceContext);

         try
         {
            // Any failure is swallowed, so IsStandAlong stays null, meaning unknown, instead of
            // false.
            this.isStandAlong = DetermineIsStandAloneService(this.backendInfo.InstanceInfo.Server, null);
         }
         catch (Exception)
         {
         }
      }

      #endregion

      #region Properties

      public AdamInfo BackendInfo
      {
         get { return this.backendInfo; }
      }

      public Sid DefaultServiceAdministratorSid
      {
         get { return this.defaultServiceAdministratorSid; }
      }

      public Version ServiceVersion
      {
         get { return this.serviceVersion; }
      }

      public IAdmService Service
      {
         get { return this.service; }
      }

      public IDirectorySchema BackendSchema
      {
         get { return this.backendSchema; }
      }

      public bool? IsStandAlong
      {
         get { return this.isStandAlong; }
      }
      #endregion

      #region DetermineIsStandAloneService

      /// <summary>
      /// Determines if the Adaxes service is running in a stand-alone mode (for stand-alone AD LDS instance).
      /// </summary>
      /// <returns>True if the service is running in a stand-alone mode. Otherwise false.</returns>
      public static bool DetermineIsStandAloneService(string backendServer, NetworkCredential credential)
      {
         // A null or empty server name is rejected before any LDAP work.
         ExceptionHelper.ThrowIfNullOrEmpty(backendServer, "backendServer");
         try
         {
            LdapDirectoryIdentifier identifier = new LdapDirectoryIdentifier(backendServer);
            NtdsRootDse rootDse = NtdsRootDse.GetRootDse(identifier);
            // Builds the distinguished name of the Sites container under the configuration naming
            // context read from the root DSE.
            string cn = "cn=Sites" + "," + rootDse.ConfigurationNamingContext;
            using (LdapConnection connection = new LdapConnectionBuilder(identifier, credential).Build())
            {
               // Lists every nTDSDSA object under Sites; the attribute "1.1" requests no
               // attributes, so only the entries themselves are counted.
               SearchResultEntryCollection objectSet = new LdapSearchHelper(connection).FetchSubtree(cn, FilterBuilder.Create("objectCategory", "nTDSDSA"), true, "1.1");
               // Exactly one directory service agent means the instance has no replicas, so a
               // count of 2 or more, or of 0, gives false.
               return objectSet.Count == 1;
            }
         }
         catch (DirectoryException ex)
         {
            // LDAP errors are converted into the exception produced by the builder, with the
            // server name attached.
            throw new DirectoryErrorExceptionBuilder(ex, backendServer).CreateException();
         }
      }
      #endregion

      private static Sid GetDefaultServiceAdministratorSid()
      {
         // The service account is tried first, and the init file value is used only when that
         // lookup returns null.
         Sid sid = GetDefaultServiceAdministratorSidFromService();
         if (sid != null)
         {
            return sid;
         }
         else
         {
            IInitFile initFile = new InitFileReader();
            return initFile.ServiceAdminSid;
         }
      }

      private static Sid GetDefaultServiceAdministratorSidFromService()
      {
         try
         {
            using (ServiceController controller = new ServiceController(AdaxesServiceName))
            using (SafeHandle handle = controller.ServiceHandle)
            {
               int size;
               // The first call passes an empty buffer to learn the required size; success at this
               // point or any error other than an insufficient buffer counts as no answer.
               if (UnsafeNativeMethods.QueryServiceConfig(handle, IntPtr.Zero, 0, out size))
               {
                  return null;
               }
               if (Marshal.GetLastWin32Error() != UnsafeNativeMethods.ERROR_INSUFFICIENT_BUFFER)
               {
                  return null;
               }

               string account;
               // The buffer is unmanaged memory sized from the first call, and it is freed in the
               // finally block whatever the outcome.
               IntPtr configurationPtr = Marshal.AllocHGlobal(size);
               try
               {
                  if (!UnsafeNativeMethods.QueryServiceConfig(handle, configurationPtr, size, out size))
                  {
                     return null;
                  }

                  UnsafeNativeMethods.QUERY_SERVICE_CONFIG serviceConfig =
                     (UnsafeNativeMethods.QUERY_SERVICE_CONFIG)Marshal.PtrToStructure(configurationPtr, typeof(UnsafeNativeMethods.QUERY_SERVICE_CONFIG));
                  account = serviceConfig.lpServiceStartName;
               }
               finally
               {
                  Marshal.FreeHGlobal(configurationPtr);
               }

               // The start account name is translated to a SecurityIdentifier; a failed
               // translation or any earlier exception makes the method return null.
               return new Sid((SecurityIdentifier)new NTAccount(account).Translate(typeof(SecurityIdentifier)));
            }
         }
         catch (Exception)
         {
            return null;
         }
      }
   }
}
