using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.BackupRestore.Resources;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BackupRestore
{
   public partial class ServiceInfo
   {
      /// <summary>
      /// Connects to the service on this computer (the tool is installed next to it), waits until
      /// it is ready and checks that its version matches the tool's. Any failure surfaces as a
      /// BackupRestoreException.
      /// </summary>
      public static ServiceInfo CreateCurrentComputerServiceInfo(IWaitServiceReadyCallback callBack)
      {
         try
         {
            IAdmService service = new AdmNamespace().GetServiceDirectly(Environment.MachineName);
            WaitUntilServiceReady(service, callBack);
            service.EnsureVersionsCompatible();
            return new ServiceInfo(new Version(service.Version), GetDefaultServiceAdministratorSid(), new AdamInfo(service), service);
         }
         catch (BackupRestoreException)
         {
            throw;
         }
         catch (Exception ex)
         {
            throw new BackupRestoreException(ExceptionHelper.FormatMessage(Strings.ErrorFetchInfoCurrentServiceTemplate, ex.Message), ex);
         }
      }
   }
}
