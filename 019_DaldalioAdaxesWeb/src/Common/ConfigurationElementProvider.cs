/*
 * Creates configuration element providers by string key. On first use, reflection finds the types
 * in the executing assembly that carry ConfigurationElementProviderAttribute and caches them in a
 * static map from attribute key to type. CreateProvider looks up the key and builds that type
 * through a constructor taking the provider data and an IHttpContext. Each provider exposes its
 * key, its data and the ConfigurationElement it produces.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Threading;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common
{
    public abstract class ConfigurationElementProvider
    {
        static IDictionary<string, Type> registeredTypes;

        public abstract string ProviderKey
        {
            get;
        }

        public abstract string ProviderData
        {
            get;
        }

        static IDictionary<string, Type> RegisteredTypes
        {
            get
            {
                // Two threads may both run the scan. CompareExchange keeps whichever map was
                // stored first, so every caller gets the same map and the other scan is discarded.
                if (registeredTypes == null)
                {
                    IDictionary<string, Type> foundTypes = FindCurrentAssemblyProviders();
                    Interlocked.CompareExchange(
                        ref ConfigurationElementProvider.registeredTypes,
                        foundTypes,
                        null);
                }
                return registeredTypes;
            }
        }

        public static ConfigurationElementProvider CreateProvider(string providerKey,
            string providerData, IHttpContext context)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(providerKey, "providerKey");

            // An unknown key throws KeyNotFoundException. The found type needs a public (string,
            // IHttpContext) constructor, or Activator throws MissingMethodException.
            Type providerType = RegisteredTypes[providerKey];
            return (ConfigurationElementProvider)Activator.CreateInstance(
                providerType, providerData, context);
        }

        static IDictionary<string, Type> FindCurrentAssemblyProviders()
        {
            // Keys are matched case-sensitively.
            Dictionary<string, Type> result =
                new Dictionary<string, Type>(StringComparer.Ordinal);
            Type[] types = Assembly.GetExecutingAssembly().GetTypes();
            foreach (Type type in types)
            {
                // With inherit set to false, subclasses of a marked type are not registered unless
                // they carry the attribute themselves. Two types with the same key make Add throw,
                // so the first lookup fails.
                if (!type.IsDefined(typeof(ConfigurationElementProviderAttribute), false))
                    continue;

                ConfigurationElementProviderAttribute attribute =
                    (ConfigurationElementProviderAttribute)
                    type.GetCustomAttributes(typeof(ConfigurationElementProviderAttribute), false)[0];
                result.Add(attribute.Key, type);
            }
            return result;
        }

        public abstract ConfigurationElement GetElement();
    }

    /// <summary>
    /// AllowMultiple is not set, so a class carries at most one of these attributes, and the scan
    /// reads index 0.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ConfigurationElementProviderAttribute : Attribute
    {
        readonly string key;

        public ConfigurationElementProviderAttribute(string key)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(key, "key");

            this.key = key;
        }

        public string Key
        {
            get { return key; }
        }
    }
}
