namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.AccessControl.Http;
using Common.Configuration;
using Common.Configuration.Restrictors;
using Common.Directory;
using Common.Directory.Controllers;
using Common.Directory.PropertyPatterns;

/// <summary>
/// Only authorized callers in normal configuration mode reach this controller.
/// </summary>
[AdmAuthorize]
[ConfigurationTypeRestrictFilter(WebUIConfigurationType.NormalMode)]
public class EffectivePropertyPatternsController : DirectoryController
{
    private IAdmConfigurationQueriesWrapper configurationQueries;

    /// <summary>
    /// Initializes a new instance of the EffectivePropertyPatternsController class.
    /// </summary>
    /// <param name="admObjectProvider">ADO object provider.</param>
    /// <param name="configurationRestrictor">Configuration restrictor (lockdown mode).</param>
    /// <param name="configurationQueries">The configuration queries wrapper.</param>
    public EffectivePropertyPatternsController(IAdmObjectProvider admObjectProvider,
        IConfigurationRestrictor configurationRestrictor, IAdmConfigurationQueriesWrapper configurationQueries)
        : base(admObjectProvider, configurationRestrictor)
    {
        if (configurationQueries == null)
        {
            throw new ArgumentNullException("configurationQueries");
        }

        this.configurationQueries = configurationQueries;
    }

    /// <summary>
    /// Method gets all recommended attributes of object with the specified <paramref name="key"/>
    /// </summary>
    /// <param name="key">The object key.</param>
    /// <returns>Dictionary with recommended attributes of object.
    /// Dictionary key is attribute name, value contains attribute information</returns>
    public async Task<Dictionary<string, PropertyPatternItem>> GetAll(DirectoryObjectKey key)
    {
        this.EnsureThatNotNull(key, "key");

        // Requires write permissions, since the patterns are for editing the object. Passing
        // cacheOnly as false forces a fresh object instead of a cached one.
        var admTop = await this.GetAdmTopWrapperAsync(key, cacheOnly: false, enforceWriteablePermissions: true);

        // A fake unbound child key is passed through so that patterns can be computed for an
        // object that has not been created yet.
        return await this.configurationQueries.GetEffectivePropertyPattern(admTop, this.IsFakeUnboundChildKey(key));
    }
}
}
