/*
 * Exposes a person object's Exchange mail operations through a pipelined wrapper around an
 * AdmPerson. Mail enabling, mail disabling, reading mail parameters and writing them are each
 * packaged as an operation object and run through ExecuteOperation. Recipient type, location, sync
 * source and Exchange version are read straight from the wrapped object. When parameters are
 * fetched in Initial mode, the returned parameters keep this object as their loader, so later
 * loads can call back into FetchParameters.
 */
using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Every operation here passes this wrapper, not the wrapped AdmPerson, to the operation
	/// objects and helpers.
	/// </summary>
	[ComVisible( true )]
	public abstract class AdmPersonPipelined : AdmContainerPipelined,
		IAdmExchangeMailParametersOps2, IAdmExchangeMailParametersOps, IAdmExchangeMailOps, IAdmExchangeAllowedOperationsInfo,
		IAdmExchangeMailOps2, IAdmExchangeRecipientVersion, IExchangeParametersLoader
	{
		protected AdmPersonPipelined( AdmPerson nonPipelinedObject )
			: base( nonPipelinedObject )
		{
		}


		public ADM_EXCHANGERECIPIENTTYPE_ENUM RecipientType
		{
			get
			{
				return ( ( AdmPerson )NonPipelinedObject ).RecipientType;
			}
		}


		public void Ping( )
		{
		}


		/// <summary>
		/// Builds a mail-enable task that carries all four arguments unchanged and runs it with
		/// continueOnError false, so a failure is not skipped.
		/// </summary>
		public void MailEnable( string aliasArg, string mailAddressArg,
			string mailAddressTypeArg, string administrativeGroupPathArg )
		{
			ExchangeTaskPipelinedOperation operation = new ExchangeTaskPipelinedOperation( this,
				ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_MAILENABLE, aliasArg,
				mailAddressArg, mailAddressTypeArg, administrativeGroupPathArg );
			ExecuteOperation( operation, false );
		}


		public void MailDisable( )
		{
			ExchangeTaskPipelinedOperation operation = new ExchangeTaskPipelinedOperation( this,
				ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_MAILDISABLE );
			ExecuteOperation( operation, false );
		}


		[Obsolete( "The operation is not supported anymore." )]
		public void RemoveExchangeAttributes( )
		{
			// Hands this pipelined wrapper, not the wrapped object, to the helper.
			AdmExchangeHelper.RemoveExchangeAttributes( this );
		}


		public void PingIAdmExchangeMailParametersOps( )
		{
		}


		public IAdmExchangeMailParameters GetMailParameters( )
		{
			// Passes the FETCHALL flag, so this overload always requests every parameter.
			return GetMailParameters( ADM_GET_EXCHANGE_PARAMS_FLAGS_ENUM.ADM_GET_EXCHANGE_PARAMS_FLAGS_FETCHALL );
		}


		public void SetMailParameters( IAdmExchangeMailParameters parametersArg,
			ADM_SET_EXCHANGE_PARAMS_FLAGS_ENUM flagsArg )
		{
			// Rejected here, before any operation object is built or run.
			if ( parametersArg is null )
			{
				throw new ArgumentNullException( "parametersArg" );
			}

			SetExchangeMailParametersOperation operation = new SetExchangeMailParametersOperation(
				this, parametersArg );
			// Only the IGNORE_INVALID_PROPS bit matters. For example, flags with that bit set give
			// true, so ExecuteOperation continues past errors; flags of 0 give false.
			bool continueOnError = ( flagsArg & ADM_SET_EXCHANGE_PARAMS_FLAGS_ENUM.ADM_SET_EXCHANGE_PARAMS_FLAGS_IGNORE_INVALID_PROPS ) != 0;
			ExecuteOperation( operation, continueOnError );
		}


		public IAdmExchangeMailParameters GetMailParameters( ADM_GET_EXCHANGE_PARAMS_FLAGS_ENUM flagsArg )
		{
			// Defaults to Initial. Only the FETCHALL bit switches the mode to All; any other bits
			// are ignored.
			GetExchangeParameterMode mode = GetExchangeParameterMode.Initial;
			if ( ( flagsArg & ADM_GET_EXCHANGE_PARAMS_FLAGS_ENUM.ADM_GET_EXCHANGE_PARAMS_FLAGS_FETCHALL ) != 0 )
			{
				mode = GetExchangeParameterMode.All;
			}

			return FetchParameters( mode );
		}


		public void PingIAdmExchangeMailParametersOps2( )
		{
		}


		public ADM_EXCHANGEOPS_ENUM[] GetAllowedExchangeOperations( )
		{
			// The unbound check comes first, so an unbound object fails with its path in the
			// exception before the fast-bind check or the helper runs.
			if ( !ObjectInfo.Bound )
			{
				throw new Daldalio.Adaxes.Adsi.Utils.UnboundObjectExceptionBuilder( ObjectInfo.Path ).CreateException( );
			}

			NonPipelinedObject.EnsureObjectIsNotFastBound( );
			return AdmExchangeAllowedOperationsInfoHelper.GetAllowedExchangeOperations( this );
		}


		public void PingIAdmExchangeAllowedOperationsInfo( )
		{
		}


		public ADM_EXCHANGERECIPIENTLOCATION_ENUM RecipientLocation
		{
			get
			{
				return ( ( AdmPerson )NonPipelinedObject ).RecipientLocation;
			}
		}

		public ExchangeRecipientSyncSourceOptions SyncSourceInfo =>
			( ( AdmPerson )NonPipelinedObject ).SyncSourceInfo;


		public void PingIAdmExchangeMailOps2( )
		{
		}


		/// <summary>
		/// Casts to the interface rather than to AdmPerson, unlike the other forwarding properties.
		/// </summary>
		public ADM_EXCHANGE_VERSION ExchangeVersion => ( ( IAdmExchangeRecipientVersion )NonPipelinedObject ).ExchangeVersion;


		public void PingIAdmExchangeRecipientVersion( )
		{
		}


		public AdmExchangeMailParameters FetchParameters( GetExchangeParameterMode mode )
		{
			GetExchangeMailParametersOperation operation = new GetExchangeMailParametersOperation( mode, this );
			// The operation must run before ResultMailParameters is read, because the result is
			// filled in by that run.
			ExecuteOperation( operation, false );

			AdmExchangeMailParameters parameters = operation.ResultMailParameters;
			// Only Initial results get a loader. A result fetched in All mode is returned without
			// one.
			if ( mode == GetExchangeParameterMode.Initial )
			{
				parameters.Loader = this;
			}

			return parameters;
		}
	}
}
