namespace Daldalio.Adaxes.Web.Core.Directory.Dto;

/// <summary>
/// Values run from 0 without gaps. Both 2000 levels share DS_BEHAVIOR_WIN2000 and differ only in
/// mixed or native mode. From Level2000Native upward, each value is one higher than the forest
/// level of the same name.
/// </summary>
public enum DomainFunctionalLevelType
{
    /// <summary>
    /// DS_BEHAVIOR_WIN2000.
    /// </summary>
    Level2000Mixed = 0,
    
    /// <summary>
    /// DS_BEHAVIOR_WIN2000.
    /// </summary>
    Level2000Native = 1,
    
    /// <summary>
    /// DS_BEHAVIOR_WIN2003_INTERIM.
    /// </summary>
    Level2003Interim = 2,
    
    /// <summary>
    /// DS_BEHAVIOR_WIN2003.
    /// </summary>
    Level2003 = 3,
    
    /// <summary>
    /// DS_BEHAVIOR_WIN2008.
    /// </summary>
    Level2008 = 4,
    
    /// <summary>
    /// DS_BEHAVIOR_WIN2008R2.
    /// </summary>
    Level2008R2 = 5,
    
    /// <summary>
    /// DS_BEHAVIOR_WIN2012.
    /// </summary>
    Level2012 = 6,
    
    /// <summary>
    /// DS_BEHAVIOR_WIN2012R2.
    /// </summary>
    Level2012R2 = 7,

    /// <summary>
    /// DS_BEHAVIOR_WIN2016.
    /// </summary>
    Level2016 = 8,
}
