/*
 * An internal container exposes a public parser that turns a string into one CriteriaItem.
 */
namespace Daldalio.Adaxes.Directory.Criteria
{
    internal interface ICriteriaItemContainer
    {
        ICriteriaItemParser Parser
        {
            get;
        }
    }

    public interface ICriteriaItemParser
    {
        CriteriaItem    Parse( string str );
    }
}
