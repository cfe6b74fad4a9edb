/*
 * Common base for mailbox protocol features that have a use-defaults flag, a MIME retrieval format
 * and a set of legacy parameters. The constructor registers one parameter object for each of these
 * in the inherited Parameters collection under fixed keys. Every property casts its entry back to
 * the type registered here and reads or writes either the value or the ModificationEnabled flag.
 * Subclasses only supply the directory property names and the legacy-parameters parameter.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	[Serializable]
	internal abstract class AdmExchangeMailboxProtocolFeatureBase : AdmExchangeMailboxFeature, IAdmExchangeMailboxProtocolFeature
	{
		private const string UseProtocolDefaultName = "UseProtocolDefault";
		private const string MessagesRetrievalMimeFormatName = "MessagesRetrievalMimeFormat";
		private const string LegacyParametersName = "LegacyParameters";

		/// <summary>
		/// Each property name becomes the target of its own parameter object. The legacy parameter
		/// is built by the subclass so that it carries the subclass's own property name.
		/// </summary>
		protected AdmExchangeMailboxProtocolFeatureBase( string enablePropertyName, string useProtocolDefaultsPropertyName,
				string messagesRetrievalMimeFormatPropertyName, ProtocolFeatureLegacyParametersValueParameter legacyParametersValueParameter )
						: base( enablePropertyName )
		{
			this.Parameters.Add( UseProtocolDefaultName,
				new BooleanValueExchangeParameter( useProtocolDefaultsPropertyName ) );
			this.Parameters.Add( MessagesRetrievalMimeFormatName,
				new IntValueExchangeParameter( messagesRetrievalMimeFormatPropertyName ) );
			this.Parameters.Add( LegacyParametersName, legacyParametersValueParameter );
		}

		#region IAdmExchangeMailboxProtocolFeature implementation

		public bool UseProtocolDefault
		{
			// These casts depend on the entries the constructor added. Replacing an entry with a
			// different parameter type makes the accessors throw InvalidCastException.
			get { return ((BooleanValueExchangeParameter)this.Parameters[UseProtocolDefaultName]).Value; }
			set { ((BooleanValueExchangeParameter)this.Parameters[UseProtocolDefaultName]).Value = value; }
		}

		public bool UseProtocolDefaultModificationEnabled
		{
			get { return this.Parameters[UseProtocolDefaultName].ModificationEnabled; }
			set { this.Parameters[UseProtocolDefaultName].ModificationEnabled = value; }
		}

		public ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM MessagesRetrievalMimeFormat
		{
			get
			{
				IntValueExchangeParameter p = (IntValueExchangeParameter)this.Parameters[MessagesRetrievalMimeFormatName];
				// A null stored value is reported as best body format instead of failing the
				// unboxing cast below.
				if (p.ValueInternal == null)
				{
					return ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_BESTBODYFORMAT;
				}
				else
				{
					return (ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM)p.ValueInternal;
				}
			}
			// The enum is stored as its int value.
			set { ((IntValueExchangeParameter)this.Parameters[MessagesRetrievalMimeFormatName]).ValueInternal = (int)value; }
		}

		public bool MessagesRetrievalMimeFormatModificationEnabled
		{
			get { return this.Parameters[MessagesRetrievalMimeFormatName].ModificationEnabled; }
			set { this.Parameters[MessagesRetrievalMimeFormatName].ModificationEnabled = value; }
		}

		public IAdmExchangeMailboxProtocolFeatureLegacyParameters LegacyParameters
		{
			get { return ((ProtocolFeatureLegacyParametersValueParameter)this.Parameters[LegacyParametersName]).Value; }
			set { ((ProtocolFeatureLegacyParametersValueParameter)this.Parameters[LegacyParametersName]).Value = value; }
		}

		public bool LegacyParametersModificationEnabled
		{
			get { return this.Parameters[LegacyParametersName].ModificationEnabled; }
			set { this.Parameters[LegacyParametersName].ModificationEnabled = value; }
		}

		#endregion

		/// <summary>
		/// Same entry as LegacyParameters, but typed as the concrete class for use inside the
		/// assembly.
		/// </summary>
		internal AdmExchangeMailboxProtocolFeatureLegacyParameters LegacyParametersInternal
		{
			get
			{
				return ((ProtocolFeatureLegacyParametersValueParameter)this.Parameters[LegacyParametersName]).ValueInternal;
			}
			set
			{
				((ProtocolFeatureLegacyParametersValueParameter)this.Parameters[LegacyParametersName]).ValueInternal = value;
			}
		}
	}
}
