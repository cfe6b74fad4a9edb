namespace Daldalio.Adaxes.Web.Core.Directory.Dto;

/// <summary>
/// The forest type has only one 2000 level, so each value is one lower than the domain level with
/// the same name. Convert between the two by name, not by number.
/// </summary>
public enum ForestFunctionalLevelType
{
    /// <summary>
    /// DS_BEHAVIOR_WIN2000.
    /// </summary>
    Level2000 = 0,
    
    /// <summary>
    /// DS_BEHAVIOR_WIN2003_INTERIM.
    /// </summary>
    Level2003Interim = 1,
    
    /// <summary>
    /// DS_BEHAVIOR_WIN2003.
    /// </summary>
    Level2003 = 2,
    
    /// <summary>
    /// DS_BEHAVIOR_WIN2008.
    /// </summary>
    Level2008 = 3,
    
    /// <summary>
    /// DS_BEHAVIOR_WIN2008R2.
    /// </summary>
    Level2008R2 = 4,
    
    /// <summary>
    /// DS_BEHAVIOR_WIN2012.
    /// </summary>
    Level2012 = 5,
    
    /// <summary>
    /// DS_BEHAVIOR_WIN2012R2.
    /// </summary>
    Level2012R2 = 6,
    
    /// <summary>
    /// DS_BEHAVIOR_WIN2016.
    /// </summary>
    Level2016 = 7,
}
