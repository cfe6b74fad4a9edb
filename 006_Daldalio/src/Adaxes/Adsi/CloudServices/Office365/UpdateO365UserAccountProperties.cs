/*
 * Holds a location and a nullable sign-in-blocked flag for a user account; null is a third state,
 * distinct from true and false.
 */
namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    internal class UpdateO365UserAccountProperties
    {
        private string location;
        private bool? signInBlocked;

        public string Location
        {
            get { return location; }
            set { location = value; }
        }
        
        public bool? SignInBlocked
        {
            get { return signInBlocked; }
            set { signInBlocked = value; }
        }
    }
}
