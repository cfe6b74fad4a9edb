/*
 * Exposes one shared, replaceable country display-name lookup: code assigns a concrete subclass to
 * Instance, then callers use it; until assigned, Instance returns null.
 */
namespace Daldalio.Adaxes.Web.Utils
{
    public abstract class CountryDisplayNameRetriever
    {
		#region Fields

        private static CountryDisplayNameRetriever instance;

		#endregion

        #region Methods

        public abstract string GetDisplayName(string name);

		#endregion

		#region Properties

        public static CountryDisplayNameRetriever Instance
        {
            get
            {
                return instance;
            }
            set
            {
                instance = value;
            }
        }

		#endregion
	}
}
