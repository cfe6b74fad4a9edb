/*
 * Bundles the services that configuration converters share: the ADSI converter, the service
 * connection, the directory schema and the property value converter, plus a query object used only
 * to look up custom commands. The constructor requires all five. Custom command lookups go through
 * a Guid-keyed map that is built from the query object on first use and then cached for the life
 * of this context.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Utils;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
    [ServiceRegistration]
    public class ConfigurationConverterContext
    {
        private IAdsiConvert adsiConvert;
        private IAdaxesService service;
        private IDirectorySchema directorySchema;
        private IAdaxesConfigurationQueries configurationQueriesWrapper;
        private Dictionary<Guid, ICustomCommandInfo> customCommandMap;
        private IDirectoryPropertyValueConverter propertyValueConverter;
        public IAdsiConvert AdsiConvert
        {
            get
            {
                return adsiConvert;
            }
        }

        public IAdaxesService Service
        {
            get
            {
                return service;
            }
        }

        public IDirectorySchema DirectorySchema
        {
            get
            {
                return directorySchema;
            }
        }

        /// <summary>
        /// Built on the first lookup and reused afterwards, so this instance does not see commands
        /// that are created or changed later.
        /// </summary>
        private Dictionary<Guid, ICustomCommandInfo> CustomCommandMap
        {
            get
            {
                if (customCommandMap == null)
                {
                    customCommandMap = CreateCustomCommandInfoWrappers();
                }
                return customCommandMap;
            }
        }

        /// <summary>
        /// The id is parsed with the Guid constructor, so text that is not a Guid throws
        /// FormatException; null or empty text is checked before parsing.
        /// </summary>
        public ICustomCommandInfo GetCustomCommandInfo(string id)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(id, "id");
            Guid commandId = new Guid(id);
            return GetCustomCommandInfo(commandId);
        }

        /// <summary>
        /// Returns null when no command has this id, because TryGetValue leaves the out value at
        /// its default.
        /// </summary>
        public ICustomCommandInfo GetCustomCommandInfo(Guid id)
        {
            CustomCommandMap.TryGetValue(id, out ICustomCommandInfo value);
            return value;
        }

        public IDirectoryPropertyValueConverter PropertyValueConverter
        {
            get
            {
                return propertyValueConverter;
            }
        }

        /// <summary>
        /// Every argument is required; the first null one, in parameter order, throws
        /// ArgumentNullException.
        /// </summary>
        public ConfigurationConverterContext(IAdsiConvert adsiConvert, IAdaxesService service, IDirectorySchema directorySchema, IAdaxesConfigurationQueries configurationQueriesWrapper, IDirectoryPropertyValueConverter propertyValueConverter)
        {
            if (adsiConvert == null)
            {
                throw new ArgumentNullException("adsiConvert");
            }
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }
            if (directorySchema == null)
            {
                throw new ArgumentNullException("directorySchema");
            }
            if (configurationQueriesWrapper == null)
            {
                throw new ArgumentNullException("configurationQueriesWrapper");
            }
            if (propertyValueConverter == null)
            {
                throw new ArgumentNullException("propertyValueConverter");
            }
            this.adsiConvert = adsiConvert;
            this.service = service;
            this.directorySchema = directorySchema;
            this.configurationQueriesWrapper = configurationQueriesWrapper;
            this.propertyValueConverter = propertyValueConverter;
        }

        private Dictionary<Guid, ICustomCommandInfo> CreateCustomCommandInfoWrappers()
        {
            // Disabled commands are returned too, so each command the configuration names can be
            // looked up.
            ICustomCommandInfo[] customCommandsInfo = configurationQueriesWrapper.GetCustomCommandsInfo(onlyEnabledCommands: false);
            // The capacity equals the command count; the map can end up smaller when ids repeat.
            Dictionary<Guid, ICustomCommandInfo> dictionary = new Dictionary<Guid, ICustomCommandInfo>(customCommandsInfo.Length);
            foreach (ICustomCommandInfo wrapper in customCommandsInfo)
            {
                // When two commands share an id, the first one returned is kept and later ones are
                // dropped, so Add never throws on a duplicate key.
                if (!dictionary.ContainsKey(wrapper.Id))
                {
                    dictionary.Add(wrapper.Id, wrapper);
                }
            }
            return dictionary;
        }
    }
}
