using System;
using System.Runtime.InteropServices;
using System.Globalization;

using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using ADM_ISOPERATOR_ENUM = Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_ISOPERATOR_ENUM;

namespace Daldalio.Adaxes.BusinessRules
{
	/// <summary>
	/// This condition is fulfilled, if the specified property was changed.
	/// </summary>
	[Guid("3D4E172E-6EF1-47e4-A780-2295D25DB934"), DirectorySerializable, ComVisible(true)]
    public class AttributeChangedCondition : ConditionBase, Daldalio.Adaxes.Interop.Adsi.BusinessRules.IAdmAttributeChangedCondition
	{
		private string attributeName;
		private ADM_ISOPERATOR_ENUM isOperator;

		/// <summary>
		/// Creates a new empty instance of the AttributeChangedCondition class.
		/// </summary>
		public AttributeChangedCondition()
		{
			// Default: an empty name with the Changed operator. Both parameterized constructors
			// and deserialization can replace these.
			this.attributeName = String.Empty;
			this.isOperator = ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
		}

		/// <summary>
		/// Create a new instance of the AttributeChangedCondition class.
		/// </summary>
		/// <param name="clientContext">Information about the client.</param>
		/// <param name="pipelined">If the condition should be pipelined indexed for execution in the pipeline.</param>
		public AttributeChangedCondition(ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{
			this.attributeName = String.Empty;
			this.isOperator = ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
		}

		/// <summary>
		/// Creates a new instance of the AttributeChangedCondition class.
		/// </summary>
		/// <param name="isOperator">If the condition is not modified.</param>
		/// <param name="attributeName">The name of the attribute for which the condition is checked.</param>
		/// <param name="clientContext">Information about the client.</param>
		/// <param name="pipelined">If the condition should be pipelined indexed for execution in the pipeline.</param>
		/// <exception cref="System.ArgumentNullException">If <paramref name="attributeName"/> is <c>null</c>.</exception>
		public AttributeChangedCondition(ADM_ISOPERATOR_ENUM isOperator,
			string attributeName, ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{
			if (attributeName == null)
				throw new ArgumentNullException("attributeName");

			this.isOperator = isOperator;
			this.attributeName = attributeName;
		}

		/// <summary>
		/// Represents logical operator that can replace 'changed' suffix in description template.
		/// </summary>
		[DirectorySerializableMember("adm-IsOperator")]
		public ADM_ISOPERATOR_ENUM IsOperator
		{
			get { return this.isOperator; }
			set { this.isOperator = value; }
		}

		/// <summary>
		/// Represents the name of the property to be checked.
		/// </summary>
		[DirectorySerializableMember("adm-AttributeName")]
		public string AttributeName
		{
			get { return this.attributeName; }
            set { this.attributeName = value; }
		}

		/// <summary>
		/// Gets what the condition is about.
		/// </summary>
		public override string WhatIsChecked
		{
			get { return ConditionNameTemplates.AttributeChangedConditionWhatIsChecked; }
		}

		/// <summary>
		/// Formats the description of the condition for errors list and log.
		/// </summary>
		/// <param name="objectName">Formatted name of the target object.</param>
		/// <returns>Plain text description.</returns>
		public override string GetDescription(string objectName)
		{
			return GetDescriptionImpl(false);
		}

		/// <summary>
		/// Formats the description of the condition for error list entries.
		/// </summary>
		/// <param name="objectName">Formatted name of the target object.</param>
		/// <returns>An XML document describing the command.</returns>
		public override string GetDescriptionXml(string objectName)
		{
			return GetDescriptionImpl(true);
		}

		/// <summary>
		/// Tests if the specified command matches the condition.
		/// </summary>
		/// <param name="command">Command that should be tested.</param>
		/// <returns><c>true</c> if match, <c>false</c> otherwise.</returns>
		public override bool Test(ICommand command)
		{
			if (command == null)
				throw new ArgumentNullException("command");

			if (command.Action == null)
				throw new ArgumentException(
					String.Format(CultureInfo.CurrentCulture, Strings.ErrorTestConditionActionIsNullTemplate, GetType().FullName));

			IAdmSetPropertiesAction action;

			if (command.Action.IsOperationOfType(command.TargetObject, "set properties") ||
					command.Action.IsOperationOfType(command.TargetObject, "create"))
			{
				// The cast relies on both create and set-properties actions implementing
				// IAdmSetPropertiesAction.
				action = (IAdmSetPropertiesAction) command.Action;
			}
			else
			{
				// Requests other than create or set-properties never change the attribute, so only
				// the "has not changed" operator matches. This check comes before the cast, which
				// would fail for other action types.
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
			}

			// we don't know whether country name has changed until we perform the command; 
			// so we pretend that it has if any country-specific property is being modified.
			if (command.TargetObject.DirectoryType == DirectoryType.OnPremise &&
					CountryPropertyHelper.IsCountrySpecificProperty(AttributeName))
			{
				// In Active Directory, any modified country-specific property counts as a change
				// to the one configured here, because the real country values are known only after
				// the command runs.
				foreach (string name in CountryPropertyHelper.GetCountrySpecificProperties())
				{
					if (IsAttributeBeingModified(name, action, command))
						return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
				}

				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
			}
			
			// Result matrix: modified with Changed gives true, unmodified with ValueNotEqual gives
			// true, and any other operator value gives false in both cases.
			if (IsAttributeBeingModified(AttributeName, action, command))
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
			else
				return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
		}

		/// <summary>
		/// Should not be used.
		/// Simple conditions get involved properties from <see cref="AttributeName"/>;
		/// composite conditions get involved properties from nested conditions.
		/// </summary>
		/// <returns>Should always return null.</returns>
		protected override string[] GetInvolvedProperties()
		{
			// Returns null because the involved property comes from AttributeName, not from this
			// method.
			return null;
		}

		/// <summary>
		/// Throws for any operator other than Changed or ValueNotEqual, so GetDescription fails for
		/// a condition whose Test just returns false.
		/// </summary>
		private string Operation
		{
			get
			{
				if (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS)
				{
					return ConditionNameTemplates.AttributeChangedConditionHasChanged;
				}
				else if (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT)
				{
					return ConditionNameTemplates.AttributeChangedConditionHasNotChanged;
				}

				// Only Changed and ValueNotEqual have description text.
				throw new InvalidOperationException();
			}
		}

		#region "Overriden members: Equals and GetHashCode"

		/// <summary>
		/// Determines whether the specified <see cref="System.Object"/> is equal to the current <see cref="System.Object"/>.
		/// </summary>
		/// <param name="obj">The <see cref="System.Object"/> to compare with the current <see cref="System.Object"/>.</param>
		/// <returns>
		/// <see langword="true"/> if the specified <see cref="System.Object"/> is equal to the current 
		/// <see cref="System.Object"/>; otherwise, <see langword="false"/>.
		/// </returns>
		public override bool Equals(object obj)
		{
			AttributeChangedCondition conditionObj = obj as AttributeChangedCondition;

			if (conditionObj == null)
				return false;

			// The attribute name compares case-insensitively, matching GetHashCode, so
			// "Department" and "department" give equal conditions with equal hashes.
			return
				base.Equals(obj) &&
				this.IsOperator == conditionObj.IsOperator &&
				String.Equals(this.AttributeName, conditionObj.AttributeName, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Serves as a hash function for a particular type. Is suitable for use in hashing algorithms and data structures like a hash table. 
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="System.Object"/>.
		/// </returns>
		public override int GetHashCode()
		{
			// XOR keeps the hash consistent with Equals. OrdinalIgnoreCase throws if AttributeName
			// was set to null through the property setter; only the constructor rejects null.
			return
				base.GetHashCode() ^
				this.isOperator.GetHashCode() ^
				StringComparer.OrdinalIgnoreCase.GetHashCode(this.AttributeName);
		}
		#endregion

		private static bool IsAttributeBeingModified(string name, IAdmSetPropertiesAction action, ICommand command)
		{
			IADsPropertyEntry entry;

			try
			{
				entry = (IADsPropertyEntry) action.PropertyList.Item(name);
			}
			catch (COMException e)
			{
				// 0x8000500D is the COM error Item raises when the property list holds no entry
				// for this name; that means the request does not touch the attribute, so it counts
				// as unmodified. Any other COM error propagates.
				if (e.ErrorCode == unchecked((int)0x8000500D))
					return false;

				throw;
			}

			// Clearing the attribute is a change, unless in the Before stage it holds no values.
			if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
				return command.ExecutionStage != CommandExecutionStage.NotExecuted ||
					AdsiHelper.GetAttributeValues<object>(command.TargetObject, entry.Name, false) != null;

			// Only an update in the Before stage can be a no-op, since the target still holds its
			// old values to compare against. Append, delete and any update seen in a later stage
			// count as a change.
			if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE && 
				command.ExecutionStage == CommandExecutionStage.NotExecuted)
			{
				// For each property in ADS_PROPERTY_UPDATE operation, Adaxes command processor checks 
				// if new value and existing value(s) are different. 
				// Only properties with different values are added to the resulting command.
				// Here we check the values the same way command processor does.

				object[] newValues = AdsPropertyEntry.ExtractRawValues<object>(entry, false);
				object[] oldValues = AdsiHelper.GetAttributeValues<object>(command.TargetObject, entry.Name, false);

				CollectionEqualityComparer<object> comparer = new CollectionEqualityComparer<object>();
				// Compared as collections, so {"a","b"} against {"b","a"} counts as unchanged and
				// the request is not treated as touching the attribute.
				if (comparer.AreEquivalent(oldValues, newValues))
				{
					// Property is not really modified.
					return false;
				}
			}
			
			return true;
		}

		private string GetDescriptionImpl(bool forXml)
		{
			// An empty name, as in a default-constructed condition, chooses the template that has
			// no attribute placeholder.
			string attrNameFormatted = PropertyNameHelper.GetDisplayName(this.AttributeName, null,
				ServiceContext.Instance, null);

			XmlEncoder encoder = forXml ? new XmlEncoder() : null;

			// Only the operator text is XML-encoded here; EnclosePropertyName receives forXml to
			// handle the name.
			string operationFormatted = encoder != null ? encoder.XmlElementTextEncode(Operation) : Operation;

			string resultDescription;
			if (String.IsNullOrEmpty(attrNameFormatted))
				resultDescription = string.Format(CultureInfo.CurrentCulture,
					ConditionNameTemplates.AttributeChangedConditionDescriptionNoAttrNameTemplate, operationFormatted);
			else
				resultDescription = string.Format(CultureInfo.CurrentCulture,
					ConditionNameTemplates.AttributeChangedConditionDescriptionTemplate, 
					FormattedMessageUtils.EnclosePropertyName(attrNameFormatted, forXml), operationFormatted);
			
			// The encoder is closed before building the document. It is not closed if formatting
			// throws.
			if (encoder != null)
				encoder.Close();

			if (!forXml)
				return resultDescription;
			else
				return FormattedMessageXml.BuildDocument(resultDescription);
		}
	}
}
