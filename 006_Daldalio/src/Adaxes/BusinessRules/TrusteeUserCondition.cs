using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.BusinessRules
{
	/// <summary>
	/// IAdmTrusteeUserCondition implementation.
	/// </summary>
	[ComVisible( true ), Guid( "09F830E1-FE56-4800-8A80-CB096D1C0E8E" ),
	DirectorySerializable]
	public class TrusteeUserCondition :
		ConditionBase,
		IAdmTrusteeUserCondition,
		IAdmTrusteeUserCondition2,
		IValueReferenceHolder
	{
		/// <summary>
		/// Initializes a new instance of <see cref="TrusteeUserCondition"/> class.
		/// </summary>
		public TrusteeUserCondition()
		{
			isOperator = ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="TrusteeUserCondition"/> class.
		/// </summary>
		/// <param name="clientContext">The client context.</param>
		/// <param name="pipelined">True if the object is pipelined; false otherwise.</param>
		public TrusteeUserCondition( ClientContext clientContext, bool pipelined )
			: base( clientContext, pipelined )
		{
			isOperator = ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="TrusteeUserCondition"/> class.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <param name="isOperator">The is operator.</param>
		/// <param name="clientContext">The client context.</param>
		/// <param name="pipelined">True if the object is pipelined; false otherwise.</param>
		public TrusteeUserCondition(
			IADsUser user, ADM_ISOPERATOR_ENUM isOperator,
			ClientContext clientContext,
			bool pipelined )
			: base( clientContext, pipelined )
		{
			IsOperator = isOperator;
			User = user;
		}

		/// <summary>
		/// Indicates were the allowed users have to be operators of the condition or not.
		/// </summary>
		/// <value>If this property is set to the ADM_ISOPERATOR_IS, then the condition
		/// returns true only for an operator of the specified user.</value>
		[DirectorySerializableMember( "adm-IsOperator" )]
		public ADM_ISOPERATOR_ENUM IsOperator
		{
			get
			{
				return isOperator;
			}
			set
			{
				isOperator = value;
			}
		}

		/// <summary>
		/// Gets or sets a user the condition is based on.
		/// </summary>
		/// <value>The user to check.</value>
		public IADsUser User
		{
			get
			{
				// The user object is bound lazily from the stored GUID on first read and then
				// cached; a GUID set through UserGuid is only resolved here, so a missing object
				// surfaces as a COMException from this getter.
				if (user == null && userGuid != Guid.Empty)
				{
					user = (IADsUser)AdmObjectBinder.BindToObject( userGuid, ClientContext, Pipelined, null );
				}

				return AdsiHelper.GetPipelined( user, Pipelined );
			}
			set
			{
				// User, UserGuid and UserDnTemplate are mutually exclusive sources: assigning a
				// user clears the stored GUID, and a non-null user also clears the template.
				user = AdsiHelper.GetPipelined( value, Pipelined );
				userGuid = Guid.Empty;

				if (user != null)
				{
					userDnTemplate = string.Empty;
				}
			}
		}

		/// <summary>
		/// IAdmCondition.what is checked.
		/// </summary>
		/// <seealso cref="IAdmCondition.WhatIsChecked"/>
		public override string WhatIsChecked
		{
			get { return ConditionNameTemplates.TrusteeUserConditionWhatIsChecked; }
		}

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <param name="objectName">Name of the object.</param>
		public override string GetDescription( string objectName )
		{
			string userName = GetUserDisplayName( false );

			if (string.IsNullOrEmpty( userName ))
			{
				return string.Format( CultureInfo.CurrentCulture,
					ConditionNameTemplates.TrusteeUserConditionDescriptionNoUserTemplate,
					OperatorName );
			}

			return string.Format( CultureInfo.CurrentCulture,
				ConditionNameTemplates.TrusteeUserConditionDescriptionUnknownOperator,
				OperatorName, userName );
		}

		/// <summary>
		/// Gets the description XML.
		/// </summary>
		/// <param name="objectName">Name of the object.</param>
		public override string GetDescriptionXml( string objectName )
		{
			string userName = GetUserDisplayName( true );

			string description;
			XmlEncoder xmlEncoder = new XmlEncoder();
			if (string.IsNullOrEmpty( userName ))
			{
				description = string.Format( CultureInfo.CurrentCulture,
					ConditionNameTemplates.TrusteeUserConditionDescriptionNoUserTemplate,
					xmlEncoder.XmlElementTextEncode( OperatorName ) );
			}
			else
			{
				description = string.Format( CultureInfo.CurrentCulture,
					ConditionNameTemplates.TrusteeUserConditionDescriptionUnknownOperator,
					xmlEncoder.XmlElementTextEncode( OperatorName ),
					userName );
			}
			xmlEncoder.Close();
			return FormattedMessageXml.BuildDocument( description );
		}

		/// <summary>
		/// Gets or sets the template that resolves to the DN of the required user account.
		/// </summary>
		/// <value>The user DN template.</value>
		[DirectorySerializableMember( "adm-UserDNTemplate" )]
		public string UserDnTemplate
		{
			get
			{
				return userDnTemplate;
			}
			set
			{
				userDnTemplate = value;

				// A non-empty template takes precedence, so the explicit user and GUID are
				// dropped; an empty or null template leaves them as they are.
				if (!string.IsNullOrEmpty( userDnTemplate ))
				{
					user = null;
					userGuid = Guid.Empty;
				}
			}
		}

		#region IAdmTrusteeUserCondition2 methods

		/// <summary>
		/// Pings the IAdmTrusteeUserCondition2.
		/// </summary>
		public void PingIAdmTrusteeUserCondition2()
		{
		}

		#endregion

		#region IAdsConditionOperators methods

		/// <summary>
		/// Tests the specified command.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <returns><b>True</b> if the condition is satisfied; otherwise, <b>False</b>.</returns>
		public override bool Test( CommandPipeline.ICommand command )
		{
			if (command == null)
			{
				throw new ArgumentNullException( "command" );
			}
			if (command.ClientContext == null)
			{
				throw new ArgumentException( string.Format( CultureInfo.CurrentCulture,
					Strings.ErrorTestConditionClientContextNotInitializedTemplate,
					GetType().FullName ) );
			}

			// An operation with no resolvable initiator never matches the user, so it satisfies
			// only the "is not" form.
			IAdmObject clientObject = command.ClientContext.AccessToken.GetUser();
			if (clientObject == null)
			{
				return (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT);
			}

			Guid requiredObjectGuid;
			// The template is checked first because it overrides any stored user or GUID.
			if (!string.IsNullOrEmpty( UserDnTemplate ))
			{
				IAdmObject requiredObject;
				try
				{
					// The template is bound without pipelining regardless of this condition's
					// Pipelined flag.
					requiredObject = AdmObjectBinder.BindToObject(
						new AdsPath( "Adaxes", null, UserDnTemplate ), ClientContext, false, null );
				}
				catch (Exception ex)
				{
					// Any bind failure makes the condition behave as "no match"; only an invalid
					// DN is logged, with the condition description so the broken rule can be
					// found.
					if (ex is InvalidDNException)
					{
						string conditionDescription =
							GetDescription(
								ObjectNameHelper.GetObjectName( command.TargetObject,
									ObjectNameFormattingOptions.IncludeParentPath
									| ObjectNameFormattingOptions.UseObjectTypeName ) );

						Logger.Log( 2102,
							ex.Message, conditionDescription );
					}
					return (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT);
				}

				requiredObjectGuid = requiredObject.ObjectInfo.ObjectGuid;
			}
			else
			{
				try
				{
					// Reading UserGuid may bind the user; a deleted account is treated as "no
					// match" rather than an error, while other COM failures propagate.
					requiredObjectGuid = UserGuid;
				}
				catch (COMException ex)
				{
					if (ex.ErrorCode == ComHresult.FromWin32( Win32ErrorCode.ERROR_DS_NO_SUCH_OBJECT ))
					{
						return (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT);
					}
					throw;
				}
			}

			// An empty GUID means no user is configured, which is never a match.
			if (requiredObjectGuid == Guid.Empty)
			{
				return (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT);
			}

			Guid currentUserGuid = clientObject.ObjectInfo.ObjectGuid;
			if (currentUserGuid == Guid.Empty)
			{
				return (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT);
			}

			// Identity is compared by object GUID only, so a renamed or moved account still
			// matches.
			if (requiredObjectGuid == currentUserGuid)
			{
				return (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS);
			}

			return (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT);
		}

		/// <summary>
		/// Resolves value reference options contained in the condition.
		/// </summary>
		/// <param name="targetObject">The target object.</param>
		/// <param name="customRetriever">The retriever for retrieving values for references of type Custom.</param>
		/// <param name="warnings">Warnings that might have occured while resolving value references.</param>
		public void ResolveContainedValueReferences(
			IAdmTop targetObject, IPropertyValueRetriever customRetriever, out string[] warnings )
		{
			warnings = null;
			if (!string.IsNullOrEmpty( UserDnTemplate ))
			{
				ValueReferencesHelper conditionHelper = new ValueReferencesHelper(
					Strings.ErrorInvalidReferenceInDnTemplate,
					Strings.ErrorInvalidReferencesInDnTemplate, string.Empty );
				// The resolved text replaces the template in place, so this method is meant to run
				// on a per-operation copy; after it, the template no longer holds references.
				UserDnTemplate = conditionHelper.ResolveValueReference(
					UserDnTemplate, targetObject, customRetriever );
				warnings = conditionHelper.Warnings;
			}
		}

		#endregion

		/// <summary>
		/// Returns the properties involved at the current condition.
		/// </summary>
		/// <returns>A collection of strings with the property names involved.</returns>
		protected override string[] GetInvolvedProperties()
		{
			return null;
		}

		private string OperatorName
		{
			get
			{
				if (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS)
				{
					return ConditionNameTemplates.ConditionDescriptionIs;
				}
				else if (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT)
				{
					return ConditionNameTemplates.ConditionDescriptionIsNot;
				}
				// An unrecognised operator falls back to the description template text itself as
				// its name.
				return ConditionNameTemplates.TrusteeUserConditionDescriptionUnknownOperator;
			}
		}

		/// <summary>
		/// Gets or sets the guid of the required user account.
		/// </summary>
		/// <value>The user GUID.</value>
		/// <remarks>
		/// If the <see cref="User"/> property is non-null or not empty,
		/// the getter of this property returns the GUID of the account referenced
		/// by the <see cref="User"/> property. The setter of this property
		/// resets the <see cref="User"/> property to null.
		/// </remarks>
		[DirectorySerializableMember( "adm-UserGuid" )]
		public Guid UserGuid
		{
			get
			{
				// A stored GUID wins over the user object; otherwise the GUID is read from the
				// bound user, which can throw COMException if the object no longer exists.
				if (userGuid != Guid.Empty)
				{
					return userGuid;
				}
				if (User == null)
				{
					return Guid.Empty;
				}

			   return ((IAdmObject)AdsiHelper.GetPipelined( User, false )).ObjectInfo.ObjectGuid;
			}
			set
			{
				// User is cleared before the GUID is stored because the User setter resets the
				// GUID to empty.
				User = null;
				userGuid = value;
			}
		}

		/// <summary>
		/// Determines whether the specified <see cref="T:System.Object"/>
		/// is equal to the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <param name="obj">The <see cref="T:System.Object"/> to compare
		/// with the current <see cref="T:System.Object"/>.</param>
		/// <returns>
		/// true if the specified <see cref="T:System.Object"/> is equal to the
		/// current <see cref="T:System.Object"/>; otherwise, false.
		/// </returns>
		public override bool Equals( object obj )
		{
			TrusteeUserCondition otherCondition = obj as TrusteeUserCondition;
			if (otherCondition == null)
			{
				return false;
			}
			// A user that no longer exists compares as an empty GUID, so two conditions pointing
			// at deleted accounts can still be equal.
			Guid userGuid;
			try
			{
				userGuid = UserGuid;
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode == ComHresult.FromWin32( Win32ErrorCode.ERROR_DS_NO_SUCH_OBJECT ))
				{
					userGuid = Guid.Empty;
				}
				else
				{
					throw;
				}
			}
			Guid otherUserGuid;
			try
			{
				otherUserGuid = otherCondition.UserGuid;
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode == ComHresult.FromWin32( Win32ErrorCode.ERROR_DS_NO_SUCH_OBJECT ))
				{
					otherUserGuid = Guid.Empty;
				}
				else
				{
					throw;
				}
			}

			// Templates count as equal when both are null or empty, even if one is null and the
			// other empty.
			if (string.IsNullOrEmpty( UserDnTemplate ) != string.IsNullOrEmpty( otherCondition.UserDnTemplate ))
			{
				return false;
			}
			if (!string.IsNullOrEmpty( UserDnTemplate ) &&
				UserDnTemplate != otherCondition.UserDnTemplate)
			{
				return false;
			}
			return (base.Equals( obj )
				&& IsOperator == otherCondition.IsOperator
				&& userGuid == otherUserGuid);
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"/>.
		/// </returns>
		public override int GetHashCode()
		{
			// Hashing mirrors Equals: a missing user and an empty GUID add nothing, as does an
			// empty template.
			int hashCode = base.GetHashCode() ^ IsOperator.GetHashCode();
			Guid userGuid;
			try
			{
				userGuid = UserGuid;
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode == ComHresult.FromWin32( Win32ErrorCode.ERROR_DS_NO_SUCH_OBJECT ))
				{
					userGuid = Guid.Empty;
				}
				else
				{
					throw;
				}
			}
			if (userGuid != Guid.Empty)
			{
				hashCode ^= userGuid.GetHashCode();
			}
			if (!string.IsNullOrEmpty( UserDnTemplate ))
			{
				hashCode ^= UserDnTemplate.GetHashCode();
			}
			return hashCode;
		}

		private string GetUserDisplayName( bool formatForXml )
		{
			ObjectNameFormattingOptions nameOptions = ObjectNameFormattingOptions.UseObjectTypeName;
			if (formatForXml)
			{
				nameOptions |= ObjectNameFormattingOptions.FormattedMessageXml;
			}
			else
			{
				nameOptions |= ObjectNameFormattingOptions.SurroundWithEnclosingSymbols;
			}
			if (!string.IsNullOrEmpty( UserDnTemplate ))
			{
				// A template that still contains value references cannot be bound, so it is shown
				// verbatim, enclosed like an object name.
				if (ValueReferenceExpression.ContainsValueReferences( UserDnTemplate ))
				{
					return FormattedMessageUtils.EncloseObjectName( UserDnTemplate, formatForXml );
				}
				return ObjectNameHelper.GetObjectName(
					new AdsPath( "Adaxes", null, UserDnTemplate ),
					nameOptions );
			}

			IADs user;
			try
			{
				user = AdsiHelper.GetPipelined( User, false );
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode == ComHresult.FromWin32( Win32ErrorCode.ERROR_DS_NO_SUCH_OBJECT ))
				{
					// A deleted user is named from its stored GUID path so the description still
					// renders.
					return ObjectNameHelper.GetObjectName(
						new AdsPath( userGuid ),
						nameOptions );
				}
				throw;
			}

			if (user == null)
			{
				return string.Empty;
			}

			return ObjectNameHelper.GetObjectName( user, nameOptions );
		}

		private Guid userGuid = Guid.Empty;

		private IADsUser user;

		private string userDnTemplate;

		private ADM_ISOPERATOR_ENUM isOperator;
	}
}
