/*
 * Defines the numeric event IDs for this logging area and pairs each with a message text and a
 * severity. Initialize hands the whole table to Logger.RegisterMessages; the first call registers
 * it and every later call returns at once.
 */
using System.Threading;
using Daldalio.Adaxes.Adsi.Resources;


namespace Daldalio.Adaxes.Utils.SystemLog
{
	public class LogMessagesAdsi
	{
		/// <summary>
		/// Each constant here appears exactly once in the Initialize table, so adding an ID means
		/// adding a matching LogMessageDef there.
		/// </summary>
		public const int GenericConfigSettingsLoaded   =     1;

        public const int ServiceStartedSuccessfully    =     2;
        public const int ServiceStoppedSuccessfully    =     3;

        public const int UnhandledException            =    99;
        public const int SelectServiceHostNotFound     =   100;

        public const int ErrorSecureConnectionEstablish                  = 101;
        public const int ErrorClientChannelsDoNotMatchServerChannels     = 102;
        public const int ErrorCantRemoveScp                              = 103;
        public const int ErrorParseScp                                   = 104;
        public const int SchemaCacheFileCanNotBeSaveGeneral              = 105;
        public const int SchemaCacheFileCanNotBeRemovedGeneral           = 106;
        public const int SchemaCacheFileCanNotBeCreated                  = 107;
        public const int SchemaCacheFileCanNotBeRemoved                  = 108;

        public const int ErrorFailedToInitializePowerShellCache          = 109;

        public const int UtilsFailedToUnprotectSecret          = 110;

        public const int DebugLogListenerLoggingStarted        = 111;

        public const int   XmlSerializerValidationWarning      = 112;


        /// <summary>
        /// Stays 0 until the first Initialize call; it is an int because Interlocked.Exchange has
        /// no bool overload.
        /// </summary>
        private static int initialized;
		public static void Initialize()
        {
            // Exchange sets the flag and returns the old value atomically, so among concurrent
            // callers only the one that sees 0 registers the table.
            if( Interlocked.Exchange( ref initialized, 1 ) == 1 )
            {
                return;
            }

            // The entries are not in ID order; XmlSerializerValidationWarning and
            // UnhandledException use literal text, the others resource strings.
            Logger.RegisterMessages( new LogMessageDef[]
            {
                new LogMessageDef( GenericConfigSettingsLoaded, AdsiStrings.ConfigWasLoadedFromTemplate, MessageType.Information ),

                new LogMessageDef( ServiceStartedSuccessfully, Strings.ServiceStartedSuccessfully, MessageType.Information ),
                new LogMessageDef( ServiceStoppedSuccessfully, Strings.ServiceStoppedSuccessfully, MessageType.Information ),

                new LogMessageDef( SelectServiceHostNotFound, DebugStrings.AdmService_SelectService_HostNotFound, MessageType.Warning ),

                new LogMessageDef( ErrorSecureConnectionEstablish, AdsiStrings.ErrorSecureConnectionEstablishTemplate, MessageType.Warning ),
                new LogMessageDef( ErrorClientChannelsDoNotMatchServerChannels, Strings.ErrorClientChannelsDoNotMatchServerChannelsTemplate, MessageType.Warning ),

                new LogMessageDef( ErrorCantRemoveScp, ServiceLocationStrings.ErrorCantRemoveScpTemplate, MessageType.Warning ),
                new LogMessageDef( ErrorParseScp, ServiceLocationStrings.ErrorParseScpTemplate, MessageType.Error ),

                new LogMessageDef( SchemaCacheFileCanNotBeSaveGeneral, ServerInfoStrings.SchemaCacheFileCanNotBeSaveGeneralTemplate, MessageType.Error ),
                new LogMessageDef( SchemaCacheFileCanNotBeRemovedGeneral, ServerInfoStrings.SchemaCacheFileCanNotBeRemovedGeneralTemplate, MessageType.Error ),
                new LogMessageDef( SchemaCacheFileCanNotBeCreated, ServerInfoStrings.SchemaCacheFileCanNotBeCreatedTemplate, MessageType.Error ),
                new LogMessageDef( SchemaCacheFileCanNotBeRemoved, ServerInfoStrings.SchemaCacheFileCanNotBeRemovedTemplate, MessageType.Error ),

                new LogMessageDef( ErrorFailedToInitializePowerShellCache, Strings.ErrorFailedToInitializePowerShellCache, MessageType.Error ),

                new LogMessageDef( UtilsFailedToUnprotectSecret, Strings.FailedToUnprotectSecretTemplate, MessageType.Warning ),

                new LogMessageDef( DebugLogListenerLoggingStarted, DebugStrings.DebugLogListener_LoggingStarted, MessageType.Information ),

                new LogMessageDef( XmlSerializerValidationWarning, "XML serializer validation warning", MessageType.Warning ),

                new LogMessageDef( UnhandledException, "Unhandled exception occurred.", MessageType.Error )
            } );
        }
	}
}
