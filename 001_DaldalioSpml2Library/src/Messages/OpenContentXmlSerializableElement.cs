using System;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages
{
    /// <summary>
    /// OpenContentXmlSerializableElement class.
    /// </summary>
    public abstract class OpenContentXmlSerializableElement
        : OpenContentElement
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenContentXmlSerializableElement"/> class.
        /// </summary>
        protected OpenContentXmlSerializableElement()
        {
        }
        #endregion

        #region OpenContentElement Members

        /// <summary>
        /// Serializes this open content element.
        /// </summary>
        /// <param name="writer">Instance of <see cref="XmlWriter"/>.</param>
        /// <exception cref="ArgumentNullException">Exception is thrown when writer is null.</exception>
        public override void ToXml(
            XmlWriter writer)
        {
            // The writer is checked here so a null fails with its own parameter name before
            // serialization begins.
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // The runtime type is serialized, so each subclass's own XML attributes decide the
            // element written.
            XmlSerializationHelper.SerializeObject(this, writer);
        }
        #endregion
    }
}
