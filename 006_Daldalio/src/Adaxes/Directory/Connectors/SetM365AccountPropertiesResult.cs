namespace Daldalio.Adaxes.Directory.Connectors;

/// <summary>
/// Represents the result of the <see cref="SetM365AccountProperties"/> operation.
/// </summary>
internal class SetM365AccountPropertiesResult
{
    /// <summary>
    /// Gets a value indicating whether a new M365 account was created.
    /// </summary>
    public bool ObjectCreated { get; }


    /// <summary>
    /// Gets the identifier of an object whose properties were changed or of a new object.
    /// </summary>
    public string ObjectId { get; }


    /// <summary>
    /// Gets a value indicating whether object's licenses or the service plans within its licenses were changed.
    /// </summary>
    public bool AreLicensesChanged { get; }


    /// <summary>
    /// Initializes a new instance of <see cref="SetM365AccountPropertiesResult"/>.
    /// </summary>
    /// <param name="objectCreated">Indicates whether a new M365 account was created.</param>
    /// <param name="objectId">The identifier of an object whose properties were changed or of a new object.</param>
    /// <param name="areLicensesChanged">Indicates whether object's licenses or the service plans within its licenses were changed.</param>
    public SetM365AccountPropertiesResult(bool objectCreated, string objectId, bool areLicensesChanged)
    {
        // All three values are set once here and never change afterwards, so a result can be
        // shared freely after construction.
        ObjectCreated = objectCreated;
        // ObjectId is stored as given; this constructor does no null or empty check, so callers
        // must supply it.
        ObjectId = objectId;
        AreLicensesChanged = areLicensesChanged;
    }
}
