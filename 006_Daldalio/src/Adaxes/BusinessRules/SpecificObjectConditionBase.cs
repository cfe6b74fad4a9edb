/*
 * Shared logic for conditions that compare one object taken from a command with a configured
 * directory object under an Is or Is-not operator. Test resolves the object to compare, from its
 * DN template when one is set, binds it, and compares it with what the subclass's GetObjectToCheck
 * returns. ResolveContainedValueReferences turns a template with value references into a concrete
 * DN and should run before Test for such templates. Descriptions are assembled from three
 * localized parts passed to the subclass's GetDescriptionImpl. Equality and hashing use the
 * operator and the compared object's identifier.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.BusinessRules
{
	[DirectorySerializable()]
	public abstract class SpecificObjectConditionBase: ConditionBase, IValueReferenceHolder
	{
		/// <summary>
		/// Win32 code for a missing directory object; Test turns it into an HRESULT with
		/// ComHresult.FromWin32 and matches it against the COMException error code.
		/// </summary>
		private const int ErrorDsNoSuchObject = 8240;

		private IAdmObjectReference objectToCompare;
		private ADM_ISOPERATOR_ENUM isOperator;

		protected SpecificObjectConditionBase(): base()
		{
		}

		protected SpecificObjectConditionBase (ClientContext clientContext, bool pipelined):
			base (clientContext, pipelined)
		{
		}

		protected SpecificObjectConditionBase(
			IAdmObjectReference objectToCompare,
			ADM_ISOPERATOR_ENUM isOperator,
			ClientContext clientContext,
			bool pipelined):
				base(clientContext, pipelined)
		{
			ObjectToCompareWith = objectToCompare;
			IsOperator = isOperator;
		}

		// IAdmCondition
		public override string GetDescription(string objectName)
		{
			string targetName = GetTargetObjectName(objectName, false);
			string opName = GetOperatorName(false);
			string compareName = GetObjectToCompareName(false);

			return GetDescriptionImpl(targetName, compareName, opName, false);
		}

		// IAdmCondition
		public override string GetDescriptionXml(string objectName)
		{
			string targetName = GetTargetObjectName(objectName, true);
			string opName = GetOperatorName(true);
			string compareName = GetObjectToCompareName(true);

			// The three parts were XML-encoded above, and FormattedMessageXml.BuildDocument wraps
			// the formatted text into an XML message document.
			return FormattedMessageXml.BuildDocument(GetDescriptionImpl(targetName, compareName, opName, false));
		}

		// IAdmCondition
		public override bool Test(ICommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException(nameof(command));
			}
			if (command.TargetObject == null)
			{
				throw new ArgumentException(
					string.Format(CultureInfo.CurrentCulture, Strings.ErrorTestConditionTargetObjectIsNullTemplate, GetType().FullName));
			}

			// With no object configured nothing can match, so the condition holds only for Is-not.
			if (objectToCompare == null)
			{
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
			}

			IAdmObjectReference objectToCompareRef;
			try
			{
				// A non-empty Template is parsed as a DN, normally one already produced by
				// ResolveContainedValueReferences; otherwise the stored reference is used as it
				// is.
				objectToCompareRef = !string.IsNullOrEmpty(objectToCompare.Template) 
					? AdmObjectReference.CreateFromDN(objectToCompare.Template)
					: objectToCompare;
			}
			catch (InvalidDNException)
			{
				// A template that does not parse as a DN counts as no match.
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
			}

			IAdmObject objectToCompareAdsi;
			try
			{
				objectToCompareAdsi = AdmObjectBinder.BindToObject(
					AdmObjectReference.ToAdsPath(objectToCompareRef),
					null, false, null);
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				// A missing object counts as no match; any other COM error is rethrown to the
				// caller.
				if (e.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
				{
					return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
				}
				throw;
			}
			//if we are here, it means that there is such an object in directory

			IAdmTop getObjectToCheck = GetObjectToCheck(command);
			
			// Example: with Is, a different object gives false and the same object gives true.
			// With an operator value that is neither Is nor Is-not, both branches return false.
			if (!AdsiHelper.IsEqualObject(objectToCompareAdsi, getObjectToCheck))
			{
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
			}

			return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
		}

		// IValueReferenceHolder
		public void ResolveContainedValueReferences(
			IAdmTop targetObject,
			IPropertyValueRetriever customRetriever,
			out string[] warnings)
		{
			warnings = null;
			// Only template-based references are resolved; without a template, warnings stays null
			// and nothing changes.
			if (objectToCompare != null && !string.IsNullOrEmpty(objectToCompare.Template))
			{
				ValueReferencesHelper warningsBuilder = new ValueReferencesHelper(
					Strings.ErrorInvalidReferenceInDnTemplate,
					Strings.ErrorInvalidReferencesInDnTemplate,
					string.Empty);

				string calculatedDn = warningsBuilder.ResolveValueReference(objectToCompare.Template, targetObject, customRetriever);
				// An empty result drops the reference, so Test then gives the Is-not outcome.
				// Otherwise the template is overwritten in place on the same reference object that
				// ObjectToCompareWith returns.
				if (string.IsNullOrEmpty(calculatedDn))
				{
					objectToCompare = null;
				}
				else
				{
					objectToCompare.Template = calculatedDn;
				}
				warnings = warningsBuilder.Warnings;
			}
		}

		// ConditionBase
		protected override string[] GetInvolvedProperties()
		{
			// This condition names no properties as involved.
			return null;
		}

		// override for Equals
		public override bool Equals(object obj)
		{
			SpecificObjectConditionBase specObjectCond = obj as SpecificObjectConditionBase;
			if (specObjectCond == null)
			{
				return false;
			}

			if (!base.Equals(obj) || IsOperator != specObjectCond.IsOperator)
			{
				return false;
			}
			// A null reference never equals a non-null one, even when that one's identifier is
			// empty. Between two non-null references, null and empty identifiers count as equal.
			if ((objectToCompare == null) != (specObjectCond.objectToCompare == null))
			{
				return false;
			}

			string objectId = objectToCompare != null ? objectToCompare.Identifier : null;
			string specObjectCondObjectId = specObjectCond.objectToCompare != null ? specObjectCond.objectToCompare.Identifier : null;

			if(string.IsNullOrEmpty(objectId) != string.IsNullOrEmpty(specObjectCondObjectId))
			{
				return false;
			}
			// Identifiers are compared ordinally, so case differences make conditions unequal;
			// Template is not compared at all.
			if(!string.IsNullOrEmpty(objectId) &&
                (!StringComparer.Ordinal.Equals(objectId, specObjectCondObjectId)))
			{
				return false;
			}

			return true;
		}

		// override for Equals
		public override int GetHashCode()
		{
			// Mixes in the same fields Equals uses. An empty identifier adds nothing, which stays
			// consistent with Equals treating null and empty identifiers alike.
			int hash = base.GetHashCode() ^ IsOperator.GetHashCode();

			if (objectToCompare != null)
			{
				string objectId = objectToCompare.Identifier;
				if(!string.IsNullOrEmpty(objectId))
				{
					hash ^= objectId.GetHashCode();
				}
			}
			return hash;
		}

		[DirectorySerializableMember("adm-IsOperator")]
		public ADM_ISOPERATOR_ENUM IsOperator
		{
			get { return isOperator; }
			set { isOperator = value; }
		}

		public IAdmObjectReference ObjectToCompareWith
		{
			get { return objectToCompare; }
			set {objectToCompare = value; }
		}

		/// <summary>
		/// Serialized form of the compared object: only the identifier goes through this member.
		/// </summary>
		[DirectorySerializableMember("adm-ObjectIdentifier")]
		public string ObjectToCompareIdentifier
		{
			get
			{
				if(objectToCompare == null)
				{
					return null;
				}
				return objectToCompare.Identifier;
			}
			set
			{
				// A null or empty value clears the reference. Any other value replaces the
				// previous reference with a fresh one, which drops its Template.
				objectToCompare = null;
				if(!string.IsNullOrEmpty(value))
				{
					AdmObjectReference objRef = new AdmObjectReference();
					objRef.Identifier = value;
					objectToCompare = objRef;
				}
			}
		}

		private static string GetTargetObjectName(string givenObjectName, bool formatForXml)
		{
			// A given name is returned without XML encoding; only the fallback text is encoded for
			// XML.
			if (!string.IsNullOrEmpty(givenObjectName))
			{
				return givenObjectName;
			}
			string objectName = ConditionNameTemplates.SpecificObjectConditionNoObject;
			return formatForXml ? FormattedMessageUtils.XmlEncode(objectName, null) : objectName;
		}

		private string GetOperatorName(bool forXml)
		{
			string opName;
			// Any operator value other than Is produces the Is-not wording.
			if (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS)
			{
				opName = ConditionNameTemplates.ConditionDescriptionIs;
			}
			else
			{
				opName = ConditionNameTemplates.ConditionDescriptionIsNot;
			}
			opName = forXml ? FormattedMessageUtils.XmlEncode(opName, null) : opName;
			return opName;
		}

		private string GetObjectToCompareName(bool forXml)
		{
			string objectName;
			// A null reference shows as not available, and a template is shown as written.
			// Otherwise the name is resolved from the object's ADS path, including the parent
			// path, and in every case the name is then enclosed for display.
			if (objectToCompare == null)
			{
				objectName = Strings.NotAvailable;
			}
			else if(!string.IsNullOrEmpty(objectToCompare.Template))
			{
				objectName = objectToCompare.Template;
			}
			else
			{
				objectName = ObjectNameHelper.GetObjectName(AdmObjectReference.ToAdsPath(objectToCompare),
					ObjectNameFormattingOptions.IncludeParentPath);
			}
			objectName = FormattedMessageUtils.EncloseObjectName(objectName, forXml);
			return objectName;
		}

		/// <summary>
		/// Subclasses choose which object from the command is compared and how the three
		/// description parts are combined.
		/// </summary>
		protected abstract IAdmTop GetObjectToCheck(ICommand command);
		protected abstract string GetDescriptionImpl(
			string targetObjectName, string objectToCompareName, string operatorName, bool forXml);
	}
}
