namespace Daldalio.Adaxes.Web.Common.Configuration.O365
{
    using System;


    /// <summary>
    /// Provides settings for a specific Office 365 service.
    /// </summary>
    [Serializable]
    public class O365ServiceSettings
    {
        /// <summary>
        /// All three values are fixed at construction.
        /// </summary>
        private readonly string serviceName;
        private readonly bool defaultState;
        private readonly bool visible;


        /// <summary>
        /// Creates an O365 service settings instance.
        /// </summary>
        /// <param name="serviceName">The Office 365 service name.</param>
        /// <param name="defaultState">Indicates whether the service is active.</param>
        /// <param name="visible">Indicates whether the service is visible to the user.</param>
        public O365ServiceSettings(string serviceName, bool defaultState, bool visible)
        {
            // An empty name is rejected just like null, and both raise ArgumentNullException.
            if( string.IsNullOrEmpty( serviceName ) )
            {
                throw new ArgumentNullException( "serviceName" );
            }

            this.serviceName = serviceName;
            this.defaultState = defaultState;
            this.visible = visible;
        }


        /// <summary>
        /// Returns the Office 365 service name.
        /// </summary>
        public string ServiceName
        {
            get
            {
                return this.serviceName;
            }
        }


        /// <summary>
        /// Returns a value indicating whether the service is active.
        /// </summary>
        public bool DefaultState
        {
            get
            {
                return this.defaultState;
            }
        }


        /// <summary>
        /// Returns a value indicating whether the service is visible to the user.
        /// </summary>
        public bool Visible
        {
            get
            {
                return this.visible;
            }
        }
    }
}
