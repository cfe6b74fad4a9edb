using System.Collections.Generic;

namespace Daldalio.Adaxes.Utils {

    /// <summary>
    /// Performs pinging of computers.
    /// </summary>
    public interface IPinger {

        /// <summary>
        /// Enqueues items to be pinged. 
        /// The method returns immediately.
        /// The actual ping is performed asynchronously.
        /// </summary>
        /// <typeparam name="T">The type of the elements.</typeparam>
        /// <param name="items">The items to enqueue.</param>
        /// <param name="converter">An instance of <see cref="System.Converter{TInput,TOutput}"/> 
        /// that is used to convert an element into a host name.</param>
        void Enqueue<T>(
            IEnumerable<T> items,
            System.Converter<T, string> converter);

        /// <summary>
        /// Gets the best host from the specified items and 
        /// immediately returns it. 
        /// If the ping result for some of items is still pending,
        /// the method waits for the result, unless a timeout occurs.
        /// </summary>
        /// <typeparam name="T">The type of the elements.</typeparam>
        /// <param name="items">The items to select from.</param>
        /// <param name="converter">An instance of <see cref="System.Converter{TInput,TOutput}"/> 
        /// that is used to convert an element into a host name.</param>
        /// <returns>The best host among the specified items.</returns>
        T GetBestHost<T>(
            IEnumerable<T> items,
            System.Converter<T, string> converter);

        /// <summary>
        /// Sorts in place elements from the specified array by their network latency.
        /// If a ping result for some of elements is still pending,
        /// the corresponding elements are placed at the end of the array.
        /// </summary>
        /// <typeparam name="T">The type of the elements.</typeparam>
        /// <param name="items">The items to sort.</param>
        /// <param name="converter">An instance of <see cref="System.Converter{TInput,TOutput}"/> 
        /// that is used to convert an element into a host name.</param>
        void SortByQuality<T>(
            T[] items,
            System.Converter<T, string> converter);
    }//interface
}//ns
