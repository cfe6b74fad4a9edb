/*
 * Exposes the Exchange mail parameter type and additional data as an AdmPropertyList. It delegates
 * each member to the inner list through IExchangeParametersPropertyList and gets its XML schema
 * from ExchangeParametersSerializablePropertyList.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <inheritdoc />
	[XmlSchemaProvider("GetSchema")]
	public class ExchangeParametersPropertyList : AdmPropertyList, IExchangeParametersPropertyList
	{
		/// <inheritdoc />
		public ExchangeParametersPropertyList() : base(new ExchangeParametersSerializablePropertyList())
		{
		}

		/// <inheritdoc />
		public ADM_EXCHANGE_MAILPARAMSTYPE_ENUM MailParametersType
		{
			get
			{
				// Each delegating member casts InnerList to IExchangeParametersPropertyList, so it
				// throws InvalidCastException if the inner list does not implement it.
				return ((IExchangeParametersPropertyList)InnerList).MailParametersType;
			}
			set
			{
				((IExchangeParametersPropertyList)InnerList).MailParametersType = value;
			}
		}

		/// <inheritdoc />
		public void SetAdditionalData(object additionalDataArg)
		{
			((IExchangeParametersPropertyList)InnerList).SetAdditionalData(additionalDataArg);
		}

		/// <inheritdoc />
		public object GetAdditionalData()
		{
			return ((IExchangeParametersPropertyList)InnerList).GetAdditionalData();
		}

		/// <inheritdoc />
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			// The XmlSchemaProvider attribute names this method, so XmlSerializer calls it to
			// obtain the type's schema.
			return ExchangeParametersSerializablePropertyList.GetSchema(schemas);
		}
	}
}
