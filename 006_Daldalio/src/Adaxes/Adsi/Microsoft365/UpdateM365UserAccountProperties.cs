namespace Daldalio.Adaxes.Adsi.Microsoft365;

/// <summary>
/// Represents a set of optional parameters for updating a Microsoft 365 user account.
/// </summary>
internal class UpdateM365UserAccountProperties
{
    /// <summary>
    /// The new immutable ID (on <see langword="null"/>, it gets ignored).
    /// </summary>
    public string ImmutableId { get; set; }

    /// <summary>
    /// Gets/sets the user's location (on <see langword="null"/>, it gets ignored).
    /// </summary>
    public string Location { get; set; }

    /// <summary>
    /// Gets or sets whether a user is blocked from sign-in.
    /// </summary>
    public bool? SignInBlocked { get; set; }
}
