/*
 * Defines the XML form of one reset attempt: the date and success flag are attributes, and the
 * policy and host details are child elements with their own nested types. The internal constructor
 * copies a SelfPasswordResetAttempt into this form, and ToResetAttempt builds an attempt back from
 * it; the nested types follow the same copy-in and convert-out pattern. The public parameterless
 * constructors and settable properties let XmlSerializer create and fill instances while reading.
 */
using System;

namespace Daldalio.Adaxes.PasswordSelfService
{
	[System.Xml.Serialization.XmlRootAttribute("selfResetAttempt", Namespace = "http://daldalio.com/adaxes", IsNullable = false)]
	[System.Xml.Serialization.XmlType("SelfPasswordResetAttempt", Namespace = "http://daldalio.com/adaxes")]
	public class SelfPasswordResetAttemptElement
	{
		private DateTime eventDate;
		private PssReportPolicyInfoElement policyInfo;
		private PssReportHostInfoElement hostInfo;
		private bool successful;

		#region Constructors

		public SelfPasswordResetAttemptElement()
		{
		}

		internal SelfPasswordResetAttemptElement(SelfPasswordResetAttempt prototype)
		{
			// Stored as UTC so the written timestamp does not depend on the writing machine's time
			// zone; ToUniversalTime treats a date whose Kind is Unspecified as local.
			this.eventDate = prototype.EventDate.ToUniversalTime();
			// Both nested constructors read members of their prototype directly, so a null
			// PolicyInfo or HostInfo on the attempt throws here.
			this.policyInfo = new PssReportPolicyInfoElement(prototype.PolicyInfo);
			this.hostInfo = new PssReportHostInfoElement(prototype.HostInfo);
			this.successful = prototype.Successful;
		}

		#endregion


		#region Properties

		[System.Xml.Serialization.XmlAttributeAttribute("eventDate")]
		public DateTime EventDate
		{
			get
			{
				return this.eventDate;
			}
			set
			{
				this.eventDate = value;
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("policyInfo", Namespace = "http://daldalio.com/adaxes")]
		public PssReportPolicyInfoElement PolicyInfo
		{
			get
			{
				return this.policyInfo;
			}
			set
			{
				this.policyInfo = value;
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("hostInfo", Namespace = "http://daldalio.com/adaxes")]
		public PssReportHostInfoElement HostInfo
		{
			get
			{
				return this.hostInfo;
			}
			set
			{
				this.hostInfo = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("successful")]
		public bool Successful
		{
			get
			{
				return this.successful;
			}
			set
			{
				this.successful = value;
			}
		}

		#endregion


		#region Transformation

		internal SelfPasswordResetAttempt ToResetAttempt()
		{
			// ToLocalTime shifts a Utc-kind date into the reading machine's zone, treats an
			// Unspecified date as UTC, and leaves a Local date unchanged. If the XML had no
			// policyInfo or hostInfo element, that field is null and the call on it throws
			// NullReferenceException.
			return new SelfPasswordResetAttempt(
				this.eventDate.ToLocalTime(),
				this.policyInfo.ToPolicyInfo(),
				this.hostInfo.ToHostInfo(),
				this.successful);
		}

		#endregion


		#region Nested

		public class PssReportPolicyInfoElement
		{
			private string path;
			private string name;

			#region Constructors

			/// <summary>
			/// Infrastructure.
			/// This type supports the Adaxes infrastructure and is not intended to be used directly from your code.
			/// </summary>
			public PssReportPolicyInfoElement()
			{
			}

			/// <summary>
			/// The prototype must be non-null; its name and path strings are copied by reference.
			/// </summary>
			internal PssReportPolicyInfoElement(Adsi.PasswordSelfService.PssReportPolicyInfo prototype)
			{
				this.name = prototype.Name;
				this.path = prototype.Path;
			}

			#endregion


			[System.Xml.Serialization.XmlAttributeAttribute("path")]
			public string Path
			{
				get
				{
					return this.path;
				}
				set
				{
					this.path = value;
				}
			}

			[System.Xml.Serialization.XmlAttributeAttribute("name")]
			public string Name
			{
				get
				{
					return this.name;
				}
				set
				{
					this.name = value;
				}
			}


			#region Transformation

			internal Adsi.PasswordSelfService.PssReportPolicyInfo ToPolicyInfo()
			{
				// The arguments are passed path first, then name. A missing XML attribute leaves
				// its field null, and that null is passed on unchanged.
				return new Adsi.PasswordSelfService.PssReportPolicyInfo(this.path, this.name);
			}

			#endregion
		}

		public class PssReportHostInfoElement
		{
			private string clientContextHost;
			private string uiHost;

			#region Constructors

			/// <summary>
			/// Infrastructure.
			/// This type supports the Adaxes infrastructure and is not intended to be used directly from your code.
			/// </summary>
			public PssReportHostInfoElement()
			{
			}

			internal PssReportHostInfoElement(Adsi.PasswordSelfService.PssReportHostInfo prototype)
			{
				this.clientContextHost = prototype.ClientContextHost;
				this.uiHost = prototype.UIHost;
			}

			#endregion


			[System.Xml.Serialization.XmlAttributeAttribute("clientContextHost")]
			public string ClientContextHost
			{
				get
				{
					return this.clientContextHost;
				}
				set
				{
					this.clientContextHost = value;
				}
			}

			[System.Xml.Serialization.XmlAttributeAttribute("uiHost")]
			public string UIHost
			{
				get
				{
					return this.uiHost;
				}
				set
				{
					this.uiHost = value;
				}
			}


			#region Transformation

			internal Adsi.PasswordSelfService.PssReportHostInfo ToHostInfo()
			{
				// The client context host and UI host are passed in that order; attributes missing
				// from the XML arrive as null.
				return new Adsi.PasswordSelfService.PssReportHostInfo(this.clientContextHost, this.uiHost);
			}

			#endregion
		}

		#endregion
	}
}
