/*
 * Routes a configured set of attribute names away from the target object to its extending object,
 * for both reads and writes. PrepareRead moves matching explicit requests to the extending
 * object's request set, and ReadProperties copies the values found back into the target's property
 * list. PrepareWrite removes matching modifications and saves them as state in the context, and
 * WriteProperties must run after it to load that state and apply it to the extending object. When
 * the target is itself the extending object, both Prepare methods leave everything in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Daldalio.Lorverio.Interop.Adsi.Cache;
using Daldalio.Lorverio.Resources;
using Daldalio.Lorverio.Utils;

namespace Daldalio.Lorverio.Adsi
{
	public class CustomAttributesPropertyHandler : CustomPropertyHandler
	{
		System.Collections.ObjectModel.ReadOnlyCollection<string> customAttributeNames;

		public CustomAttributesPropertyHandler(IEnumerable<string> customAttributeNames)
		{
			if (customAttributeNames == null)
			{
				throw new ArgumentNullException("customAttributeNames");
			}

			// The names are copied into a new list, so later changes to the caller's sequence do
			// not reach this handler; duplicates are kept.
			this.customAttributeNames = new List<string>(customAttributeNames).AsReadOnly();
		}

		public override void PrepareRead(ReadPropertiesContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			if (context.IsTargetObjectExtendingObject)
			{
				// The main read already targets the extending object, so the names stay in the
				// explicit requests.
				return;
			}

			foreach (string attributeName in this.customAttributeNames)
			{
				string requestedProperty;
				if (context.ExplicitlyRequestedProperties.TryGetValue(attributeName, out requestedProperty))
				{
					// Indexer assignment overwrites any existing entry, and removing the name
					// afterwards keeps the main read from requesting it from the target.
					context.ExtendingObjectRequestedProperties[attributeName] = requestedProperty;
					context.ExplicitlyRequestedProperties.Remove(attributeName);
				}
			}
		}

		public override void ReadProperties(ReadPropertiesContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			if (context.ExtendingObjectSearchResult == null)
			{
				return;
			}

			foreach (string attributeName in this.customAttributeNames)
			{
				// Names absent from the search result are skipped, so the target's property list
				// gets no entry for them.
				if (context.ExtendingObjectSearchResult.Properties.Contains(attributeName))
				{
					AdsPropertyEntry customAttribute = ConvertToPropertyListEntry(context.ExtendingObjectSearchResult.Properties[attributeName]);
					context.TargetObject.PropertyList.SetEntryWithoutCloning(customAttribute);
				}
			}
		}

		public override void PrepareWrite(WritePropertiesContext context)
		{
			// Extract properties related to custom attributes and save them to the context
			// so that the app will write them to the target object after committing
			// the main part of the write operation.

			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			if (context.IsTargetObjectExtendingObject)
			{
				return;
			}

			// Stays null unless some name matches, so no state is saved, and WriteProperties then
			// loads null and does nothing.
			List<PropertyModification> modifications = null;

			foreach (string attributeName in this.customAttributeNames)
			{
				PropertyModification modification;
				if (context.PropertiesToWrite.TryGetValue(attributeName, out modification))
				{
					if (modifications == null)
					{
						modifications = new List<PropertyModification>();
					}

					modifications.Add(modification);
					context.PropertiesToWrite.Remove(attributeName);
				}
			}

			if (modifications != null)
			{
				// The state is keyed by this instance, so WriteProperties must be called on the
				// same handler to find it.
				context.SaveCustomPropertyHandlerState(this, modifications);
			}
		}

		public override void WriteProperties(WritePropertiesContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// Restore custom attribute modifications from the context and apply them
			// to the target object.

			List<PropertyModification> modifications = (List<PropertyModification>)context.LoadCustomPropertyHandlerState(this);

			if (modifications != null)
			{
				try
				{
					context.ExtendingObject.ModifyObjectInDirectory(modifications);
				}
				catch (Exception ex)
				{
					// While the object is being created, the failure becomes a warning event on
					// the target; otherwise throw rethrows the original exception with its stack.
					if (context.IsObjectBeingCreated)
					{
						// Skip custom attributes handling. Generate an execution warning.
						int hr = ExceptionHelper.ExtractHResultFromException(ex);
						string entryMessage = ExceptionHelper.FormatMessage(AdsiStrings.ErrorSetCustomPropertiesTemplate, ex.Message);
						AdmExecutionLogEntry log = new AdmExecutionLogEntry(hr, MessageType.Warning, entryMessage, null);
						context.TargetObject.OnExecutionEventOccur(new ExecutionEventOccurEventArgs(log));
					}
					else
					{
						throw;
					}
				}
			}
		}
	}
}
