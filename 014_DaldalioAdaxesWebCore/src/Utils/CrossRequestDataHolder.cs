namespace Daldalio.Adaxes.Web.Core.Utils
{
    /// <summary>
    /// Contains an object created by a cross-request scope.
    /// </summary>
    public class CrossRequestDataHolder<T>
    {
        /// <summary>
        /// Holds the object outside the scope itself so it can be assigned after the scope is
        /// created; it is default(T) until then.
        /// </summary>
        private T instance;

        /// <summary>
        /// Gets or sets the object.
        /// </summary>
        public T Instance
        {
            get { return this.instance; }
            set { this.instance = value; }
        }
    }
}
