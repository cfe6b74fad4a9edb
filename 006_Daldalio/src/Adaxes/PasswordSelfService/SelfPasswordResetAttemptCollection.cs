/*
 * Provides a list of reset attempts that serializes to and from a selfResetAttempts XML document.
 * ToXml copies each attempt into an element wrapper and passes the wrapper to the XML serializer;
 * CreateFromXml reverses this, converting each deserialized item back into an attempt. The element
 * class is public and has a parameterless constructor and a settable Items property, so
 * XmlSerializer can create and fill it.
 */
using System.Collections.ObjectModel;

using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PasswordSelfService
{
	internal class SelfPasswordResetAttemptCollection
		: Collection<SelfPasswordResetAttempt>
	{
		#region Serialization

		public string ToXml()
		{
			return XmlSerializationHelper.SerializeObjectByXmlSerializer(new SelfPasswordResetAttemptCollectionElement(this), false, false);
		}

		public static SelfPasswordResetAttemptCollection CreateFromXml(string xmlDocument)
		{
			return XmlSerializationHelper.DeserializeObjectByXmlSerializer<SelfPasswordResetAttemptCollectionElement>(xmlDocument)
				.ToAttemptCollection();
		}

		#endregion
	}


	[System.Xml.Serialization.XmlRootAttribute("selfResetAttempts", Namespace = "http://daldalio.com/adaxes", IsNullable = false)]
	[System.Xml.Serialization.XmlType("SelfPasswordResetAttemptCollection", Namespace = "http://daldalio.com/adaxes")]
	public class SelfPasswordResetAttemptCollectionElement
	{
		private SelfPasswordResetAttemptElement[] items;

		#region Constructors

		public SelfPasswordResetAttemptCollectionElement()
		{
		}

		internal SelfPasswordResetAttemptCollectionElement(SelfPasswordResetAttemptCollection prototype)
		{
			// The array matches the collection in count and order, so item i is written from
			// attempt i.
			this.items = new SelfPasswordResetAttemptElement[prototype.Count];
			for(int i = 0; i < prototype.Count; i++)
			{
				SelfPasswordResetAttempt attempt = prototype[i];
				this.items[i] = new SelfPasswordResetAttemptElement(attempt);
			}
		}

		#endregion


		/// <summary>
		/// XmlElement on an array writes each attempt as a repeated item element directly under the
		/// root, with no wrapping array element.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("item", Namespace = "http://daldalio.com/adaxes")]
		public SelfPasswordResetAttemptElement[] Items
		{
			get
			{
				return this.items;
			}
			set
			{
				this.items = value;
			}
		}


		#region Transformation

		internal SelfPasswordResetAttemptCollection ToAttemptCollection()
		{
			SelfPasswordResetAttemptCollection result = new SelfPasswordResetAttemptCollection();
			// A document with no item elements leaves items null. This check then yields an empty
			// collection instead of throwing.
			if(this.items != null)
			{
				foreach(SelfPasswordResetAttemptElement item in this.items)
				{
					SelfPasswordResetAttempt resetAttemtp = item.ToResetAttempt();
					result.Add(resetAttemtp);
				}
			}
			return result;
		}

		#endregion
	}
}
