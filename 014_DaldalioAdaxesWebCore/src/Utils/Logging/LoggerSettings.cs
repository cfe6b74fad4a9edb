/*
 * Base class for logger settings that reads its trace options from an application configuration
 * section. The trace flag and file path are read from the section on every access rather than
 * cached. Each subclass supplies the log source name and can reach the section through
 * ConfigSection.
 */
using System;

using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.Utils.Logging
{
	public abstract class LoggerSettings : ILoggerSettings
	{
		#region Fields (1) 

		private readonly AppConfigurationSection configSection;

		#endregion Fields 

        #region Constructors (1) 

        protected LoggerSettings(AppConfigurationSection configSection)
        {
	        // The section is required because both trace properties read through it.
	        if (configSection == null)
	        {
				throw new ArgumentNullException("configSection");
	        }

	        this.configSection = configSection;
        }

	    #endregion Constructors 

        #region Properties (4) 

        public bool IsTraceEnabled
	    {
            get
            {
	            return this.configSection.Trace.Enabled;
            }
	    }

		public string TraceFilePath
	    {
            get
            {
	            return this.configSection.Trace.FilePath;
            }
	    }	

		public abstract string LogSourceName
        {
			get;
        }

		protected AppConfigurationSection ConfigSection 
        {
			get
			{
				return this.configSection;
			}
        }

	    #endregion Properties 
	}
}
