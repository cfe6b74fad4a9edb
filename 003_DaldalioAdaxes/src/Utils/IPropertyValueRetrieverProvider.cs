namespace Daldalio.Adaxes.Utils {
	
    /// <summary>
    /// Hands out a retriever; whether each call returns a new instance or a shared one is left to
    /// the implementation.
    /// </summary>
    public interface IPropertyValueRetrieverProvider {

        /// <summary>
        /// Gets IPropertyValueRetriever instance.
        /// </summary>
        IPropertyValueRetriever GetRetriever();
    }//interface
}//ns
