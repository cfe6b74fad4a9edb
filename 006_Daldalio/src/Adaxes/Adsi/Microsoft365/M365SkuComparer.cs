using Daldalio.Adaxes.Interop.Adsi.Microsoft365;

namespace Daldalio.Adaxes.Adsi.Microsoft365;

/// <summary>
/// Compares M365 SKUs by StringComparer.CurrentCulture.Compare(x.DisplayName, y.DisplayName).
/// </summary>
internal class M365SkuComparer :
    IComparer<M365Sku>,
    IComparer<IAdmM365SkuInfo>
{
    // Compares this instance with a specified object
    // and indicates whether this instance precedes, follows,
    // or appears in the same position in the sort order as the specified object.
    public int Compare( M365Sku? x, M365Sku? y )
    {
        // Reference equality, which also covers two nulls. Null sorts before any SKU.
        if( x == y )
        {
            return equalResult;
        }

        if( x == null )
        {
            return lessResult;
        }

        if( y == null )
        {
            return greaterResult;
        }

        // Only display names are compared, so different SKUs sharing a name compare as equal. The
        // order depends on the current culture.
        return StringComparer.CurrentCulture.Compare( x.DisplayName, y.DisplayName );
    }

    // Compares this instance with a specified object
    // and indicates whether this instance precedes, follows,
    // or appears in the same position in the sort order as the specified object.
    public int Compare( IAdmM365SkuInfo? x, IAdmM365SkuInfo? y )
    {
        // Same ordering as the M365Sku overload: null first, then display name in the current
        // culture.
        if( x == y )
        {
            return equalResult;
        }

        if( x == null )
        {
            return lessResult;
        }

        if( y == null )
        {
            return greaterResult;
        }

        return StringComparer.CurrentCulture.Compare( x.DisplayName, y.DisplayName );
    }

    public static M365SkuComparer Instance => instance;

    private static readonly M365SkuComparer instance = new();

    private const int lessResult = -1;
    private const int equalResult = 0;
    private const int greaterResult = 1;
}
