using System;
using System.Xml;
using System.Xml.Serialization;

using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages
{
    /// <summary>
    /// OpenContentElement class.
    /// </summary>
    public abstract class OpenContentElement
        : IOpenContentElement
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenContentElement"/> class.
        /// </summary>
        protected OpenContentElement()
        {
        }
        #endregion

        #region IOpenContentElement Members

        /// <summary>
        /// Serializes this open content element.
        /// </summary>
        /// <param name="writer">Instance of <see cref="XmlWriter"/>.</param>
        /// <exception cref="ArgumentNullException">Exception is thrown when writer is null.</exception>
        public abstract void ToXml(
            XmlWriter writer);
        #endregion
    }
}
