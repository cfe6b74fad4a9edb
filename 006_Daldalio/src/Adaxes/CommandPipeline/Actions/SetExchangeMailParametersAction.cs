/*
 * Applies mail parameters to a directory object as a pipeline action, and builds the text that
 * describes such a change. The parameters are stored serialized in an exchange-parameters property
 * list. DeserializeMailParameters rebuilds a parameters object from that list and resolves its
 * object references through a per-instance cache; the MailParameters setter writes a parameters
 * object back. At execution, the list copy is deserialized with its consumed properties reset,
 * SetMailParameters is called on the target, and the base class then applies whatever plain
 * properties remain. For display, a nested builder chosen by the parameter type turns each enabled
 * modification into grouped text items, and leftover plain properties are described by the
 * ordinary set-properties formatter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Directory = Daldalio.Adaxes.Directory;
using Schema = Daldalio.Adaxes.Directory.Schema;
using Utils = Daldalio.Adaxes.Utils;
using SDK = Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils.DisplayData;
using Res = Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	using Daldalio.Adaxes.Adsi.Exchange;
	using Daldalio.Adaxes.Utils.ValueReferences;

	using Exchange = Daldalio.Adaxes.Interop.Adsi.Exchange;
	using Cache = Daldalio.Adaxes.Interop.Adsi.Cache;

    /// <summary>
    /// Directory-serializable, COM-visible action whose property list is produced by the
    /// CreatePropertyList override below. Every cast of PropertyList to
    /// IExchangeParametersPropertyList or ExchangeParametersPropertyList in this class depends on
    /// that override, so it must keep returning that list type.
    /// </summary>
    [Directory.Serialization.DirectorySerializable]
    [ComVisible( true )]
    [XmlSchemaProvider( "GetSchema" )]
    public class SetExchangeMailParametersAction : SetPropertiesAction, Exchange.IAdmSetExchangeMailParametersAction
    {
		/// <summary>
		/// COM error code thrown by the MailParameters getter when the list holds no mail
		/// parameters. ResolveContainedInPropertyListValueReferences catches exactly this code and
		/// treats it as nothing to resolve, so the throwing side and the catching side must use the
		/// same constant.
		/// </summary>
		private const int WrongParametersTypeErrorCode = -2147463163;

		/// <summary>
		/// Delegates to the main constructor with a null client context and pipelined set to false.
		/// </summary>
		public SetExchangeMailParametersAction()
            : this(null, false)
        {
        }

		/// <summary>
		/// Maps an object reference Identifier to the search result found for it, so repeated
		/// deserializations of the same list do not resolve the same reference again. It lives as
		/// long as this action instance, and nothing in this class removes entries from it.
		/// </summary>
		private Dictionary<string, SDK.Search.AdmSearchResult> resolvedObjectReferencesCache = new Dictionary<string, SDK.Search.AdmSearchResult>();

        public SetExchangeMailParametersAction(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
        }

        #region IAdmSetExchangeMailParametersAction Members

		/// <summary>
		/// Each get builds a new parameters object from the current property list. Edits to the
		/// returned object therefore persist only after the object is assigned back through the
		/// setter, which is what ResolveContainedInPropertyListValueReferences does at its end.
		/// </summary>
		public Exchange.IAdmExchangeMailParameters MailParameters
		{
			get
			{
                // Passing false leaves every property in the list, so reading this property does
                // not change the action and can be repeated any number of times.
                var exchangeParams = DeserializeMailParameters((IExchangeParametersPropertyList)this.PropertyList, false);

                // Null here means the list's parameter type is NONE. Callers get a COM exception
                // carrying WrongParametersTypeErrorCode instead of a null value.
                if (exchangeParams == null)
                {
                    throw new SDK.ComExceptionBuilder(WrongParametersTypeErrorCode).CreateException();
                }

                return exchangeParams;
			}
			set
			{
                // Replaces the stored parameters as a whole. There is no merge with what was there
                // before.
                var propList = (IExchangeParametersPropertyList)this.PropertyList;

                // Purging first means the list afterwards holds only what the new value
                // serializes. Assigning null leaves the list purged and writes nothing.
                propList.PurgePropertyList();

				if(value != null)
				{
                    // The value is cast to IExchangeParametersContainer, so any assigned object
                    // must implement that interface or the cast throws InvalidCastException. It is
                    // saved with the flag false, whereas ToCommand saves with true.
                    var context = new PropertyListSerializationContext(propList);
					((IExchangeParametersContainer)value).SaveToPropertyList(context, false);
				}
			}
		}

		#endregion

		#region AdmActionProceed Members

		/// <summary>
		/// Recognises the same two names that BuildOperationTypes adds. The comparison is ordinal
		/// and ignores case, so "Exchange Task" matches as well. Any other name is answered by the
		/// base class, so the two lists of names must stay in step.
		/// </summary>
		public override bool IsOperationOfType( IAdmTop targetObjectArg, string typeArg )
		{
            if (StringComparer.OrdinalIgnoreCase.Equals("set exchange mail params", typeArg) 
                || StringComparer.OrdinalIgnoreCase.Equals("exchange task", typeArg))
            {
                return true;
            }

			return base.IsOperationOfType(targetObjectArg, typeArg);
		}

		#endregion

		#region AdmAction Members

		/// <summary>
		/// Builds a command that carries a separate copy of this action's settings, bound to the
		/// given client context and sender.
		/// </summary>
		public override ICommand ToCommand( IAdmTop targetObject, CommandSender sender, ClientContext context )
		{
			// Only the target is checked; sender and context are passed on to the new action and
			// the command as they are.
			if ( targetObject == null )
				throw new ArgumentNullException( "targetObject" );

            // This reads without removing used properties. The new command action gets a fresh
            // property list serialized from these parameters, so the source action is left
            // untouched. A list with no parameters would make mailParams null here, and its plain
            // properties are then copied as they are.
            var mailParams = DeserializeMailParameters((IExchangeParametersPropertyList)this.PropertyList, false);
			// The new action is created with pipelined false and gets its own property list. Of
			// this action's state, only CustomDescription is carried over directly.
			var newCommandAction = new SetExchangeMailParametersAction( context, false ) { CustomDescription = this.CustomDescription };

            // Serializing into the new action's own list keeps the command from sharing a list
            // object with this action, so later edits to either one do not reach the other.
            var propertyListContext = new PropertyListSerializationContext((IExchangeParametersPropertyList)newCommandAction.PropertyList);
			if (mailParams != null)
			{
				// In this branch only the deserialized mail parameters are written to the new
				// list; the CopyTo below runs only when the list holds no parameters at all.
				mailParams.SaveToPropertyList(propertyListContext, true);
			}
			else
			{
				this.PropertyList.CopyTo((SDK.AdmPropertyList)newCommandAction.PropertyList);
			}

            // The target is passed through GetPipelined with false before the command receives it.
            return new Command(newCommandAction, SDK.Utils.AdsiHelper.GetPipelined((SDK.IAdmObject)targetObject, false), sender, context);
		}

		#endregion

		#region AdmAction Protected Members

		/// <summary>
		/// Supplies the operation type names used to classify this action, after checking both
		/// arguments for null.
		/// </summary>
		protected override void BuildOperationTypes( IAdmTop targetObject, IList<string> operationTypes )
		{
			if ( targetObject == null )
				throw new ArgumentNullException( "targetObject" );

			if ( operationTypes == null )
				throw new ArgumentNullException( "operationTypes" );

			// Base types are added first, followed by the two names that IsOperationOfType
			// recognises.
			base.BuildOperationTypes( targetObject, operationTypes );

			operationTypes.Add( "exchange task" );
			operationTypes.Add( "set exchange mail params" );
		}

		/// <summary>
		/// Replaces value references inside the stored mail parameters with values taken from the
		/// target object and, if one is given, from the custom retriever. Problems are appended to
		/// warnings, and the resolved parameters are then written back into the property list.
		/// </summary>
		protected override void ResolveContainedInPropertyListValueReferences(
			IAdmTop targetObject,
			Utils.IPropertyValueRetriever customRetriever,
			List<String> warnings)
		{
			if(targetObject == null)
			{
				throw new ArgumentNullException("targetObject");
			}
			if(warnings == null)
			{
				throw new ArgumentNullException("warnings");
			}

			SDK.Exchange.AdmExchangeMailParameters mailParameters;

			// Reading through the property rather than the private helper means an empty list
			// arrives here as a COMException.
			try
			{
				mailParameters = (SDK.Exchange.AdmExchangeMailParameters)this.MailParameters;
			}
			catch (COMException e)
			{
				// Only the empty-parameters code is swallowed, returning with nothing changed. Any
				// other COM failure propagates to the caller.
				if (e.ErrorCode == WrongParametersTypeErrorCode)
				{
					//mail parameters are empty
					return;
				}
				throw;
			}

			// Called on the freshly deserialized object before any reference is resolved, so the
			// reset sees the parameters exactly as they were loaded from the list.
			mailParameters.ResetPropertiesWithoutModifications();

            var targetAdmObject = (SDK.IAdmObject)targetObject;

            // Both the alias resolver and the default value retriever are built for the target
            // object, so references resolve against that object's own properties.
            IPropertyAliasResolver aliasResolver = PropertyListAliasResolver.Create(
                targetAdmObject);
            Utils.IPropertyValueRetriever valueRetriever = new AdmObjectPropertyValueRetriever(
                targetAdmObject);

			// When a custom retriever is supplied, it is placed ahead of the target's retriever in
			// the composite. With both present, the composite holds two retrievers in that order;
			// without a custom one, the target's retriever is used alone.
			if (customRetriever != null)
			{
				valueRetriever = new CompositePropertyValueRetriever(
					new Utils.IPropertyValueRetriever[] { customRetriever, valueRetriever });
			}

			// The syntax detector reads property syntaxes from the service directory schema, which
			// lets resolved values be handled according to their declared syntax.
			Utils.ServiceSchemaPropertySyntaxDetector propertySyntaxDetector = 
				new Utils.ServiceSchemaPropertySyntaxDetector(Directory.Schema.ServiceDirectorySchemaProvider.Schema);

			ResolveValueReferenceContext resolveValueReferenceContext = new ResolveValueReferenceContext(
				aliasResolver, 
				valueRetriever,
				propertySyntaxDetector);

			string classNameToResolve;

			// Reading Class can throw a COMException. The generic class name "top" is then used,
			// so resolution still proceeds rather than failing on the class lookup.
			try
			{
				classNameToResolve = targetAdmObject.Class;
			}
			catch (COMException)
			{
				classNameToResolve = "top";
			}

			mailParameters.ResolveValueReferences(
				resolveValueReferenceContext,
				classNameToResolve,
				warnings);

			// Assigning through the setter purges the list and reserializes the resolved values.
			// Without this step the work above would be lost, because the getter returns a new
			// object on every call.
			this.MailParameters = mailParameters;
		}

		/// <summary>
		/// Gives this action an ExchangeParametersPropertyList instead of the base list type.
		/// BuildOperationDisplayData also calls it to get a blank list of the same kind to copy
		/// into.
		/// </summary>
		protected override SDK.AdmPropertyList CreatePropertyList()
		{
			return new ExchangeParametersPropertyList();
		}

		/// <summary>
		/// Applies the mail parameters to the target first and then lets the base class apply the
		/// remaining plain properties from the same list copy.
		/// </summary>
		protected override object ExecuteAction(IAdmTop targetObject, SDK.AdmPropertyList propertyListCopy)
		{
			if ( targetObject == null )
				throw new ArgumentNullException( "targetObject" );

			if ( propertyListCopy == null )
				throw new ArgumentNullException( "propertyListCopy" );

			// The target is validated before anything is deserialized, so an unsuitable target
			// fails before the list copy is touched.
			CheckTargetObject(targetObject, true);

            // removeUsedProperties is true here. Every property consumed by the mail parameters is
            // reset on the copy, so base.ExecuteAction at the end sees only the properties the
            // parameters did not claim.
            var mailParams = DeserializeMailParameters((IExchangeParametersPropertyList)propertyListCopy, true);

            if (mailParams != null)
            {
                // The target has to implement the mail-parameters operations interface only when
                // parameters are present. A list without them skips this block and goes straight
                // to the base class.
                var command = targetObject as Exchange.IAdmExchangeMailParametersOps;
                if (command == null)
                {
                    // The message template receives the interface type, so the error names the
                    // interface the target failed to implement.
                    throw new InvalidCastException(
                        String.Format(CultureInfo.CurrentCulture,
                        Res.Strings.ErrorExecuteActionFailToCastTargetObjectTemplate,
                        typeof(Exchange.IAdmExchangeMailParametersOps)));
                }
                
                try
                {
                    // A failure other than NotReadyException propagates unchanged, and the base
                    // call below is then not reached.
                    command.SetMailParameters(mailParams, 0);
				}
				catch (SDK.Exceptions.NotReadyException ex)
				{
                    // A not-ready target becomes a DelayCommandException. It carries the original
                    // message inside the OperationWillExecuteLaterTemplate text and a delay of one
                    // minute, instead of surfacing as an ordinary failure.
                    throw new DelayCommandException(String.Format(
                        CultureInfo.CurrentCulture,
                        Res.Strings.OperationWillExecuteLaterTemplate,
                        ex.Message),
                        TimeSpan.FromMinutes(1));
				}
            }

			// Runs only after SetMailParameters has returned, so if that call throws, the plain
			// properties are not applied either.
			return base.ExecuteAction(targetObject, propertyListCopy);
		}

		/// <summary>
		/// Produces the operation name and detail items for this action, combining the
		/// mail-parameter description with a description of any plain properties stored alongside
		/// them.
		/// </summary>
		protected override void BuildOperationDisplayData(DisplayData.BuildDisplayDataContext context)
		{
			Utils.ExceptionHelper.ThrowIfNull(context, "context");

            // Works on a copy because deserializing with removeUsedProperties resets entries on
            // the list it reads. this.PropertyList must stay unchanged when the action is only
            // being described.
            var propertiesToUpdate = CreatePropertyList();

            this.PropertyList.CopyTo(propertiesToUpdate);

			// An empty list still gets the general name, and no detail items are produced.
			if (propertiesToUpdate.PropertyCount == 0)
			{
				context.ResultBuilder.SetPrimaryItem(GetSetMailParametersGeneralOperationName(context));

				return;
			}

            // After this call, propertiesToUpdate holds only the properties the mail parameters
            // did not consume. The call also resolves object references, and the per-instance
            // cache is used for that.
            var mailParametersForOperationGeneration = this.DeserializeMailParameters((IExchangeParametersPropertyList)propertiesToUpdate, true);

			string primaryItemXml;

			// Example: a list holding only mail parameters leaves PropertyCount at 0 here and gets
			// the general name from GetSetMailParametersGeneralOperationName. If plain properties
			// remain, or the type is NONE, the generic update-properties template with the
			// target's display name is used instead.
			if (mailParametersForOperationGeneration != null && propertiesToUpdate.PropertyCount == 0)
			{
				primaryItemXml = GetSetMailParametersGeneralOperationName(context);
			}
			else
			{
				primaryItemXml = String.Format(
                    CultureInfo.CurrentCulture,
					Res.ActionNameTemplates.UpdatePropertiesCapitalized,
					context.GetTargetObjectDisplayName());
			}

			// Detail groups for the mail parameters are added before the plain-property details,
			// so they appear first in the result.
			if (mailParametersForOperationGeneration != null)
			{
				BuildModificationsDescription(context, mailParametersForOperationGeneration);
			}

			// Leftover properties are described by the standard set-properties formatter, through
			// a temporary SetPropertiesAction that holds only those properties.
			if (propertiesToUpdate.PropertyCount > 0)
			{
                var setPropertiesAction = new SetPropertiesAction(propertiesToUpdate, this.ClientContext, this.Pipelined);
                DisplayData.SetPropertiesActionFormatter.DefaultFormatter.BuildDisplayData(setPropertiesAction, context);
			}

			// When detail items exist, single-line format appends " - " so the details can follow
			// on the same line; otherwise the name is set as it is. The "{0}" format returns the
			// name unchanged.
			if (context.ResultBuilder.IsDetailItemsSpecified)
			{
				if (!context.SingleLineFormat)
				{
					context.ResultBuilder.SetPrimaryItem(String.Format(CultureInfo.CurrentCulture, "{0}", primaryItemXml));
				}
				else
				{
					context.ResultBuilder.SetPrimaryItem(String.Format(CultureInfo.CurrentCulture, "{0} - ", primaryItemXml));
				}
			}
			else
			{
				context.ResultBuilder.SetPrimaryItem(primaryItemXml);
			}
		}

		/// <summary>
		/// Returns true for every target object, whatever it is.
		/// </summary>
		protected override bool CanOperationNameContainAdditionalData(SDK.IAdmObject targetObject)
		{
			return true;
		}

		#endregion

		/// <summary>
		/// Chooses the general operation name from the stored parameter type and from how the
		/// target is to be shown.
		/// </summary>
		private string GetSetMailParametersGeneralOperationName(DisplayData.BuildDisplayDataContext context)
		{
            var paramType = ((ExchangeParametersPropertyList)this.PropertyList).MailParametersType;

			// Mailbox and resource mailbox parameters share the mailbox wording. Every other type,
			// NONE included, falls through to the mail-settings wording below.
			if (paramType == Exchange.ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX
				|| paramType == Exchange.ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_RESOURCEMAILBOX)
			{
				// The checks run in a fixed order: object-type format, own account, room,
				// equipment, then the default. The first match decides the wording when several
				// conditions hold.
				if (context.ObjTypeFormat)
				{
					return Res.ActionNameTemplates.ModifyMailBoxSettingsObjNotDefinedCapitalized;
				}

				if (context.IsTargetObjectOwnAccount)
				{
					return Res.ActionNameTemplates.ModifyOwnMailBoxSettingsCapitalized;
				}

				// Room and equipment mailboxes are told apart by the object type names
				// "adm-RoomMailbox" and "adm-EquipmentMailbox". Either one gets its own template
				// together with the target's display name.
				if (context.IsTargetObjectOfType("adm-RoomMailbox"))
				{
					return String.Format(
						CultureInfo.CurrentCulture,
						Res.ActionNameTemplates.ModifyMailBoxSettingsRoomCapitalized,
						context.DisplayDataHelper.GetObjectDisplayName(context.TargetObject, DisplayData.ObjectDisplayNameOptions.None));
				}

				if (context.IsTargetObjectOfType("adm-EquipmentMailbox"))
				{
					return String.Format(
						CultureInfo.CurrentCulture,
						Res.ActionNameTemplates.ModifyMailBoxSettingsEquipmentCapitalized,
						context.DisplayDataHelper.GetObjectDisplayName(context.TargetObject, DisplayData.ObjectDisplayNameOptions.None));
				}

				return String.Format(
					CultureInfo.CurrentCulture,
					Res.ActionNameTemplates.ModifyMailBoxSettingsPresentCapitalized,
					context.GetTargetObjectDisplayName());
			}

			// The same order as for mailboxes, minus the room and equipment checks, applies to the
			// remaining parameter types.
			if (context.ObjTypeFormat)
			{
				return Res.ActionNameTemplates.ModifyMailSettingsObjNotDefinedCapitalized;
			}

			if (context.IsTargetObjectOwnAccount)
			{
				return Res.ActionNameTemplates.ModifyOwnMailSettingsCapitalized;
			}

			return String.Format(
				CultureInfo.CurrentCulture,
				Res.ActionNameTemplates.ModifyMailSettingsPresentCapitalized,
				context.GetTargetObjectDisplayName());
		}

		/// <summary>
		/// Create throws ArgumentOutOfRangeException for any parameter type other than mailbox,
		/// mail-enabled contact, mail-enabled group or resource mailbox. A new parameter type
		/// therefore needs a builder case there first.
		/// </summary>
		private static void BuildModificationsDescription(DisplayData.BuildDisplayDataContext context, SDK.Exchange.AdmExchangeMailParameters mailParameters)
		{
            // The builder is created with the display context, so every group it makes comes from
            // the same ResultBuilder that receives the groups below.
            var builder = SetMailParametersDescriptionBuilder.Create(mailParameters.ParametersType, context);

            builder.BuildDescription(mailParameters);
            
            // Groups are handed over in the order the builder produced them. Empty groups were
            // already dropped by AddGroup.
            foreach (var descriptionGroup in builder.Groups)
			{
				context.ResultBuilder.AddDetailItemGroup(descriptionGroup);
			}
		}

        /// <summary>
        /// Rebuilds a parameters object from the list, or returns null when no parameter type is
        /// set. With removeUsedProperties true, it also resets on the list every property the
        /// parameters occupy.
        /// </summary>
        private SDK.Exchange.AdmExchangeMailParameters DeserializeMailParameters(SDK.Exchange.IExchangeParametersPropertyList propertyList, bool removeUsedProperties)
        {
            // A type of NONE means no parameters are stored. Callers treat null as "plain
            // properties only".
            if (propertyList.MailParametersType == Exchange.ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_NONE)
            {
                // no parameters are set
                return null;
            }

            // The version is given as unknown, and the values themselves come from the list in the
            // next step.
            var mailParams = SDK.Exchange.AdmExchangeMailParameters.Create(
                propertyList.MailParametersType, Exchange.ADM_EXCHANGE_VERSION.ADM_EXCHANGE_UNKNOWN);

            var serializationContext = new PropertyListSerializationContext(propertyList);

            // Loading records the object references it finds in the serialization context, which
            // the next line then resolves.
            mailParams.LoadFromPropertyList(serializationContext);

            // References are resolved right away, so the returned parameters already carry search
            // results when display or execution code reads them.
            ResolveObjectReferences(serializationContext.DeserializedObjectReferences);

            // Removal works by saving the parameters into a scratch list only to learn which
            // property names they occupy, then resetting those names on the source list. Example:
            // if the parameters save properties A and B and the list also holds C, afterwards only
            // C remains for the base class.
            if (removeUsedProperties)
            {
                var propList = new ExchangeParametersSerializablePropertyList();
                serializationContext = new PropertyListSerializationContext(propList);
                mailParams.SaveToPropertyList(serializationContext, false);
                for (int i = 0; i < propList.PropertyCount; i++)
                {
                    Cache.IADsPropertyEntry propItem = (Cache.IADsPropertyEntry)propList.Item(i);
                    // A name that cannot be reset raises a COMException. It is ignored so the
                    // remaining names are still reset.
                    try
                    {
                        propertyList.ResetPropertyItem(propItem.Name);
                    }
                    catch (COMException)
                    {
                    }
                }
            }

            return mailParams;
        }

		/// <summary>
		/// Fills each reference's SearchResult, using the cache where possible and resolving the
		/// rest in one call.
		/// </summary>
		private void ResolveObjectReferences(System.Collections.Generic.List<SDK.AdmObjectReference> objectReferences)
		{
			var itemsToResolve = new System.Collections.Generic.List<SDK.AdmObjectReference>();
			foreach (SDK.AdmObjectReference objectReference in objectReferences)
			{
				SDK.Search.AdmSearchResult cachedResolvedValue;
				// A cache hit sets the search result directly and skips resolution for that
				// reference.
				if (resolvedObjectReferencesCache.TryGetValue(objectReference.Identifier, out cachedResolvedValue))
				{
					objectReference.SearchResult = cachedResolvedValue;
				}
				else
				{
					itemsToResolve.Add(objectReference);
				}				
			}

			// When at least one reference is uncached, the resolver receives the whole list,
			// cached references included, and only the uncached ones are then written to the
			// cache. Example: three references with one cached send all three to the resolver and
			// add two cache entries.
			if (itemsToResolve.Count > 0)
			{
				SDK.AdmObjectReferenceResolver.Instance.ResolveObjectReferences(objectReferences);
				foreach (SDK.AdmObjectReference objectReference in itemsToResolve)
				{
					// The indexer overwrites instead of throwing, so duplicate identifiers within
					// one batch are harmless. Whatever search result the resolver left, null
					// included, is what gets cached.
					resolvedObjectReferencesCache[objectReference.Identifier] = objectReference.SearchResult;
				}
			}
		}

        /// <summary>
        /// Base for the per-type builders that turn mail-parameter modifications into grouped
        /// display items. Subclasses override the group methods to append type-specific items, or
        /// extend BuildDescription to add further groups after the common ones.
        /// </summary>
        private abstract class SetMailParametersDescriptionBuilder
        {
            /// <summary>
            /// The display context supplies the result builder, the formatter and the format flags
            /// that every group method reads.
            /// </summary>
            private readonly DisplayData.BuildDisplayDataContext context;
            /// <summary>
            /// Collects finished groups in the order they are added. BuildModificationsDescription
            /// copies them out after BuildDescription has run.
            /// </summary>
            private readonly List<Models.DisplayData.OperationItemGroupDto> groups = new List<Models.DisplayData.OperationItemGroupDto>();

            protected SetMailParametersDescriptionBuilder(DisplayData.BuildDisplayDataContext context)
            {
                this.context = context;
            }

            public List<Models.DisplayData.OperationItemGroupDto> Groups
            {
                get { return this.groups; }
            }

            protected DisplayData.BuildDisplayDataContext Context
            {
                get { return this.context; }
            }

            /// <summary>
            /// Picks the builder subclass for the parameter type. Any type outside the four listed
            /// cases, NONE included, throws ArgumentOutOfRangeException.
            /// </summary>
            public static SetMailParametersDescriptionBuilder Create(Exchange.ADM_EXCHANGE_MAILPARAMSTYPE_ENUM paramType, DisplayData.BuildDisplayDataContext context)
            {
                switch (paramType)
                {
                    case Exchange.ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX:
                        return new SetMailboxParametersDescriptionBuilder(context);
                    case Exchange.ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDCONTACT:
                        return new SetContactMailParametersDescriptionBuilder(context);
                    case Exchange.ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDGROUP:
                        return new SetGroupMailParametersDescriptionBuilder(context);
                    case Exchange.ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_RESOURCEMAILBOX:
                        return new SetResourceMailboxParametersDescriptionBuilder(context);
                    default:
                        throw new ArgumentOutOfRangeException("paramType");
                }
            }

            /// <summary>
            /// Builds the common groups in a fixed order: general, e-mail addresses, mail flow,
            /// mail tip, then delegation. Overrides call this first and add their own groups after
            /// it.
            /// </summary>
            public virtual void BuildDescription(SDK.Exchange.AdmExchangeMailParameters mailParameters)
            {
                // Nothing is described when modification is disabled for the parameters as a
                // whole, whatever the individual flags say.
                if (!mailParameters.IsModificationEnabled)
                {
                    return;
                }

                // General, e-mail addresses and delegation come back as builders, so overrides can
                // append items before GetResult is called. Mail flow and mail tip come back as
                // finished groups.
                OperationItemGroupBuilder generalParamsGroup = BuildGeneralParametersGroup(mailParameters);

                AddGroup(generalParamsGroup.GetResult());

                OperationItemGroupBuilder emailAddressesGroup = BuildEmailAddressesGroup(mailParameters);

                AddGroup(emailAddressesGroup.GetResult());

                // Both ContainsModifications and IsModificationEnabled must be true; either one
                // alone yields no mail-flow group.
                if (mailParameters.MailFlowSettingsInternal.ContainsModifications && mailParameters.MailFlowSettingsInternal.IsModificationEnabled)
                {
					var mailFlowGroup = BuildMailFlowGroup(mailParameters.MailFlowSettingsInternal);

                    AddGroup(mailFlowGroup);
                }

				// The mail tip group is added whenever its modification flag is set, even if the
				// tip text is empty. An empty tip shows the clear wording.
				if (mailParameters.MailTipModificationEnabled)
				{
					var mailTipGroup = BuildMailTipGroup(mailParameters.MailTip);

					AddGroup(mailTipGroup);					
				}

                OperationItemGroupBuilder delegationGroup = BuildDelegationGroup(mailParameters);

                AddGroup(delegationGroup.GetResult());
            }

            /// <summary>
            /// Empty groups are dropped, so a section with no enabled modification never appears as
            /// a bare heading.
            /// </summary>
            protected void AddGroup(Models.DisplayData.OperationItemGroupDto group)
            {
                if (group.Items.Length > 0)
                {
                    this.groups.Add(group);
                }
            }

            /// <summary>
            /// Items appear in the order alias, hidden from address lists, simple display name,
            /// then custom attributes. Subclass overrides add to or insert into this same builder.
            /// </summary>
            protected virtual OperationItemGroupBuilder BuildGeneralParametersGroup(SDK.Exchange.AdmExchangeMailParameters mailParameters)
            {
                var group = this.Context.ResultBuilder.CreateItemGroup(Res.ActionNameTemplates.General);

                if (mailParameters.AliasModificationEnabled)
                {
                    group.AddItem(FormatSetPropertyNameValue(Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.Alias, mailParameters.Alias, this.context.Formatter));
                }

                if (mailParameters.HiddenFromExchangeAddressListModificationEnabled)
                {
                    group.AddItem(FormatSetPropertyNameValue(
                        Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.HideFromExchangeAddressLists,
                        mailParameters.HiddenFromExchangeAddressList,
                        Schema.Syntax.Boolean,
                        this.context.Formatter));
                }

                if (mailParameters.SimpleDisplayNameModificationEnabled)
                {
                    group.AddItem(FormatSetPropertyNameValue(Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.SimpleDisplayName, mailParameters.SimpleDisplayName, this.context.Formatter));
                }

                // Like the mail-flow group, custom attributes need both ContainsModifications and
                // IsModificationEnabled.
                if (mailParameters.CustomAttributesInternal.ContainsModifications && mailParameters.CustomAttributesInternal.IsModificationEnabled)
                {
                    AddCustomAttributesModificationDescriptions(mailParameters.CustomAttributesInternal, group);
                }

                return group;
            }

            /// <summary>
            /// Adds one item for each custom attribute whose own modification flag is set, using
            /// the attribute's display name for the target's class.
            /// </summary>
            private void AddCustomAttributesModificationDescriptions(SDK.Exchange.AdmExchangeCustomAttributes customAttributes, OperationItemGroupBuilder groupBuilder)
            {
                // Attributes are numbered 1 to 15 inclusive, so the loop never asks for index 0.
                const int customAttributesCount = 15;

                for (int i = 1; i <= customAttributesCount; i++)
                {
                    if (!customAttributes.GetCustomAttributeModificationEnabled(i))
                    {
                        continue;
                    }

                    string customAttributeName = SDK.Exchange.AdmExchangeCustomAttributes.GetCustomAttributeName(i);
                    // The display name is looked up for the target's class. GetObjectClass falls
                    // back to "top" when the class cannot be read.
                    string customAttributeDisplayName = context.DisplayDataHelper.GetPropertyDisplayName(
                        customAttributeName,
                        GetObjectClass(context.TargetObject),
                        null);
                    string setValue = customAttributes.GetCustomAttribute(i);

                    // A null or empty value is described as clearing the attribute. Any other
                    // value is described as setting it, with the value enclosed by the formatter.
                    if (String.IsNullOrEmpty(setValue))
                    {
                        groupBuilder.AddItem(new Models.DisplayData.OperationItemDto
                        {
                            Xml = String.Format(CultureInfo.CurrentCulture,
                                Res.ActionNameTemplates.ClearPropertyPresentSpecific,
                                customAttributeDisplayName)
                        });
                    }
                    else
                    {
                        groupBuilder.AddItem(new Models.DisplayData.OperationItemDto
                        {
                            Xml = String.Format(CultureInfo.CurrentCulture,
                                Res.ActionNameTemplates.SetPropertyPresentSpecific,
                                customAttributeDisplayName,
                                context.Formatter.EnclosePropertyValue(setValue))
                        });
                    }
                }
            }

            /// <summary>
            /// Returns "top" for a null target or when reading Class throws a COMException, so the
            /// name lookup above always receives a class name.
            /// </summary>
            private static string GetObjectClass(IAdmTop targetObject)
            {
                if (targetObject == null)
                {
                    return "top";
                }

                try
                {
                    return ((SDK.IAdmObject)targetObject).Class;
                }
                catch (COMException)
                {
                    return "top";
                }
            }

            /// <summary>
            /// Holds the proxy-address changes and the policy flag. The contact builder extends
            /// this group with the external address.
            /// </summary>
            protected virtual OperationItemGroupBuilder BuildEmailAddressesGroup(SDK.Exchange.AdmExchangeMailParameters mailParameters)
            {
                var group = this.context.ResultBuilder.CreateItemGroup(Res.ActionNameTemplates.EmailAddresses);

                if (mailParameters.EmailAddressesModificationEnabled)
                {
                    // Separate add and remove items are produced except in single-line format,
                    // where both share one bracketed item. The same setting recurs in every
                    // multi-valued description below.
                    var emailAddresses = new FormatMultiValuePropertyParameters<SDK.Exchange.AdmExchangeProxyAddress>(
                        Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.EmailAddresses,
                        mailParameters.EmailAddressesInternal)
                    {
                        SplitAddRemoveDescriptions = !this.context.SingleLineFormat
                    };

                    AddSetPropertyNameValuesDescriptions(this.context, emailAddresses, group);
                }

                // The policy flag is formatted with Boolean syntax, like the other true/false
                // settings in this file.
                if (mailParameters.EmailAddressPolicyEnabledModificationEnabled)
                {
                    group.AddItem(FormatSetPropertyNameValue(
                        Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.AutoUpdateEmailAddressesOnPolicy,
                        mailParameters.EmailAddressPolicyEnabled,
                        Schema.Syntax.Boolean,
                        this.context.Formatter));
                }

                return group;
            }

            /// <summary>
            /// Gathers the four mail-flow sections. Each one is added only when it both contains
            /// modifications and is enabled.
            /// </summary>
            private Models.DisplayData.OperationItemGroupDto BuildMailFlowGroup(SDK.Exchange.AdmExchangeMailFlowSettings mailFlowSettings)
            {
                var group = this.Context.ResultBuilder.CreateItemGroup(Res.ActionNameTemplates.MailFlowSettings);

                if (mailFlowSettings.DeliveryOptionsInternal.ContainsModifications && mailFlowSettings.DeliveryOptionsInternal.IsModificationEnabled)
                {
                    AddDeliveryOptionsModificationDescriptions(mailFlowSettings.DeliveryOptionsInternal, group);
                }

                if (mailFlowSettings.MessageSizeRestrictionsInternal.ContainsModifications && mailFlowSettings.MessageSizeRestrictionsInternal.IsModificationEnabled)
                {
                    AddMessageSizeRestrictionsModificationDescriptions(mailFlowSettings.MessageSizeRestrictionsInternal, group);
                }

                if (mailFlowSettings.MessageDeliveryRestrictionsInternal.ContainsModifications && mailFlowSettings.MessageDeliveryRestrictionsInternal.IsModificationEnabled)
                {
                    AddMessageDeliveryRestrictionsModificationDescriptions(mailFlowSettings.MessageDeliveryRestrictionsInternal, group);
                }

                if (mailFlowSettings.MessageModerationInternal.ContainsModifications && mailFlowSettings.MessageModerationInternal.IsModificationEnabled)
                {
                    AddMessageModerationModificationDescriptions(mailFlowSettings.MessageModerationInternal, group);
                }

                return group.GetResult();
            }

            /// <summary>
            /// Describes forwarding, delivering to both mailbox and forwarding address, and the
            /// recipient limit, each only when its own flag is set.
            /// </summary>
            private void AddDeliveryOptionsModificationDescriptions(SDK.Exchange.AdmExchangeDeliveryOptions deliveryOptions, OperationItemGroupBuilder groupBuilder)
            {
                if (deliveryOptions.ForwardingAddressModificationEnabled)
                {
                    // A null syntax routes the forwarding address through FormatPropertyValue's
                    // object-reference branch, which prints a custom id or the reference's own
                    // text.
                    groupBuilder.AddItem(FormatSetPropertyNameValue(
                        Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.ForwardTo,
                        deliveryOptions.ForwardingAddressInternal,
                        null,
                        this.context.Formatter));

                    // The forwarding target is listed as a related object only when the context
                    // asks for related objects and an address is actually set.
                    if (this.Context.RelatedObjectShouldBeAdded && deliveryOptions.ForwardingAddressInternal != null)
                    {
                        this.Context.ResultBuilder.AddRelatedObject(deliveryOptions.ForwardingAddressInternal, Models.DisplayData.RelatedObjectType.ForwardTo);
                    }
                }

                if (deliveryOptions.DeliverToMailboxAndForwardModificationEnabled)
                {
                    groupBuilder.AddItem(FormatSetPropertyNameValue(
                        Res.ActionNameTemplates.DeliverMessageForwardingAddressAndMailbox,
                        deliveryOptions.DeliverToMailboxAndForward,
                        Schema.Syntax.Boolean,
                        this.context.Formatter));
                }

                // The recipient limit is formatted with Int32 syntax; a null limit gives the clear
                // wording.
                if (deliveryOptions.RecipientLimitsModificationEnabled)
                {
                    groupBuilder.AddItem(FormatSetPropertyNameValue(
                        Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.MaxRecipientLimit,
                        deliveryOptions.RecipientLimitsInternal,
                        Schema.Syntax.Int32,
                        this.context.Formatter));
                }
            }

            /// <summary>
            /// Both size limits use a null syntax, so each non-null value is shown through its own
            /// ToString, and a null limit gives the clear wording.
            /// </summary>
            private void AddMessageSizeRestrictionsModificationDescriptions(SDK.Exchange.AdmExchangeMessageSizeRestrictions messageSizeRestrictions, OperationItemGroupBuilder groupBuilder)
            {
                if (messageSizeRestrictions.MaxSendSizeModificationEnabled)
                {
                    groupBuilder.AddItem(FormatSetPropertyNameValue(
                        Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.SendingMessageSizeLimit,
                        messageSizeRestrictions.MaxSendSizeInternal,
                        null,
                        this.context.Formatter));
                }
                
                if (messageSizeRestrictions.MaxReceiveSizeModificationEnabled)
                {
                    groupBuilder.AddItem(FormatSetPropertyNameValue(
                        Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.ReceivingMessageSizeLimit,
                        messageSizeRestrictions.MaxReceiveSizeInternal,
                        null,
                        this.context.Formatter));
                }
            }

            /// <summary>
            /// Describes who may send to the object and who is rejected. Accept-from and sender
            /// authentication are combined into one description when both are enabled; rejection is
            /// handled on its own afterwards.
            /// </summary>
            private void AddMessageDeliveryRestrictionsModificationDescriptions(
                SDK.Exchange.AdmExchangeMessageDeliveryRestrictions messageDeliveryRestrictions,
                OperationItemGroupBuilder groupBuilder)
            {
                if (messageDeliveryRestrictions.AcceptMessagesOnlyFromModificationEnabled
                    && messageDeliveryRestrictions.RequireSenderAuthenticationModificationEnabled)
                {
                    var senders = new FormatMultiValuePropertyParameters<SDK.AdmObjectReference>(
                        Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.AcceptMessageFrom,
                        messageDeliveryRestrictions.AcceptMessagesOnlyFromInternal)
                    {
                        SplitAddRemoveDescriptions = !this.context.SingleLineFormat
                    };

                    // With both settings enabled and an empty accept list, requiring
                    // authentication is shown as "only senders inside my organization" and not
                    // requiring it is shown as all senders. A non-empty list is shown as the list
                    // itself.
                    if (messageDeliveryRestrictions.AcceptMessagesOnlyFromInternal == null || messageDeliveryRestrictions.AcceptMessagesOnlyFromInternal.Count == 0)
                    {
                        if (messageDeliveryRestrictions.RequireSenderAuthentication)
                        {
                            groupBuilder.AddItem(FormatSetPropertyNameValue(
                                Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.AcceptMessageFrom,
                                Res.ActionNameTemplates.OnlySendersInsideMyOrganization,
                                this.context.Formatter));
                        }
                        else
                        {
                            // EmptyValuesDescription is used by
                            // AddSetPropertyNameValuesDescriptions only when Values is null or an
                            // override with no items. An empty collection that does not override
                            // adds no item at all.
                            senders.EmptyValuesDescription = Res.ActionNameTemplates.AllSenders;

                            AddSetPropertyNameValuesDescriptions(this.context, senders, groupBuilder);

                            AddRelatedObjects(
                                messageDeliveryRestrictions.AcceptMessagesOnlyFromInternal,
                                Models.DisplayData.RelatedObjectType.AcceptMessagesFrom);
                        }
                    }
                    else
                    {
                        AddSetPropertyNameValuesDescriptions(this.context, senders, groupBuilder);

                        AddRelatedObjects(
                            messageDeliveryRestrictions.AcceptMessagesOnlyFromInternal,
                            Models.DisplayData.RelatedObjectType.AcceptMessagesFrom);
                    }
                }
                else if (messageDeliveryRestrictions.AcceptMessagesOnlyFromModificationEnabled)
                {
                    // With only accept-from enabled, an empty list is described as all senders,
                    // subject to the same rule about which empty collections produce text.
                    var senders = new FormatMultiValuePropertyParameters<SDK.AdmObjectReference>(
                        Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.AcceptMessageFrom,
                        messageDeliveryRestrictions.AcceptMessagesOnlyFromInternal)
                    {
                        EmptyValuesDescription = Res.ActionNameTemplates.AllSenders,
                        SplitAddRemoveDescriptions = !this.context.SingleLineFormat
                    };

                    AddSetPropertyNameValuesDescriptions(this.context, senders, groupBuilder);

                    AddRelatedObjects(
                        messageDeliveryRestrictions.AcceptMessagesOnlyFromInternal,
                        Models.DisplayData.RelatedObjectType.AcceptMessagesFrom);
                }
                else if (messageDeliveryRestrictions.RequireSenderAuthenticationModificationEnabled)
                {
                    // With only authentication enabled, the requirement is shown as a plain
                    // true/false setting.
                    groupBuilder.AddItem(FormatSetPropertyNameValue(
                        Res.ActionNameTemplates.RequireThatAllSendersAreAuthenticated,
                        messageDeliveryRestrictions.RequireSenderAuthentication,
                        Schema.Syntax.Boolean,
                        this.Context.Formatter));
                }

                // Rejection is handled independently of the branches above, and an empty reject
                // list is described as no senders.
                if (messageDeliveryRestrictions.RejectMessagesFromModificationEnabled)
                {
                    var senders = new FormatMultiValuePropertyParameters<SDK.AdmObjectReference>(
                        Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.RejectMessageFrom,
                        messageDeliveryRestrictions.RejectMessagesFromInternal)
                    {
                        EmptyValuesDescription = Res.ActionNameTemplates.NoSenders,
                        SplitAddRemoveDescriptions = !this.context.SingleLineFormat
                    };

                    AddSetPropertyNameValuesDescriptions(this.context, senders, groupBuilder);

                    AddRelatedObjects(
                        messageDeliveryRestrictions.RejectMessagesFromInternal,
                        Models.DisplayData.RelatedObjectType.RejectMessagesFrom);
                }
            }

            /// <summary>
            /// Describes moderation in the order enabled flag, moderators, senders who bypass
            /// approval, then notification option.
            /// </summary>
            private void AddMessageModerationModificationDescriptions(SDK.Exchange.AdmExchangeMessageModeration messageModeration, OperationItemGroupBuilder groupBuilder)
            {
                if (messageModeration.ModerationEnabledModificationEnabled)
                {
                    groupBuilder.AddItem(FormatSetPropertyNameValue(
                        Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.EnableMessageModeration,
                        messageModeration.ModerationEnabled,
                        Schema.Syntax.Boolean,
                        this.context.Formatter));
                }

                if (messageModeration.ModeratedByModificationEnabled)
                {
                    var moderators = new FormatMultiValuePropertyParameters<SDK.AdmObjectReference>(
                        Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.GroupModerators,
                        messageModeration.ModeratedByInternal)
                    {
                        SplitAddRemoveDescriptions = !this.context.SingleLineFormat
                    };

                    AddSetPropertyNameValuesDescriptions(this.context, moderators, groupBuilder);

                    AddRelatedObjects(
                        messageModeration.ModeratedByInternal,
                        Models.DisplayData.RelatedObjectType.Moderator);
                }

                if (messageModeration.BypassModerationFromModificationEnabled)
                {
                    var senders = new FormatMultiValuePropertyParameters<SDK.AdmObjectReference>(
                        Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.SendersWhoDontRequireMessageApproval,
                        messageModeration.BypassModerationFromInternal)
                    {
                        SplitAddRemoveDescriptions = !this.context.SingleLineFormat
                    };

                    AddSetPropertyNameValuesDescriptions(this.context, senders, groupBuilder);

                    AddRelatedObjects(
                        messageModeration.BypassModerationFromInternal,
                        Models.DisplayData.RelatedObjectType.Sender);
                }

                if (messageModeration.SendModerationNotificationTypeModificationEnabled)
                {
                    string propertyName = Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.ModerationNotificationsOptions;
                    string notificationsOption;

                    // Unknown notification types are shown as not available instead of throwing.
                    switch (messageModeration.SendModerationNotificationType)
                    {
                        case Exchange.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_NEVER:
                            notificationsOption = Res.ActionNameTemplates.NotifyNobodyWhenNotApproved;
                            break;
                        case Exchange.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_INTERNAL:
                            notificationsOption = Res.ActionNameTemplates.NotifyInsideSendersWhenNotApproved;
                            break;
                        case Exchange.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ALWAYS:
                            notificationsOption = Res.ActionNameTemplates.NotifyAllSendersWhenNotApproved;
                            break;
                        default:
                            notificationsOption = Res.Strings.NotAvailable;
                            break;
                    }

                    groupBuilder.AddItem(FormatSetPropertyNameValue(propertyName, notificationsOption, this.context.Formatter));
                }
            }

            /// <summary>
            /// Converts the modification collection to its items and hands them to the list
            /// overload. Null or empty collections add nothing.
            /// </summary>
            protected void AddRelatedObjects(SDK.Exchange.MultiValuedParameterModificationCollection<SDK.AdmObjectReference> values, Models.DisplayData.RelatedObjectType type)
            {
                if (values == null || values.Count == 0)
                {
                    return;
                }

                AddRelatedObjects(values.ToItems(), type);
            }

            /// <summary>
            /// Reports referenced objects as related objects of the given type, skipping well-known
            /// security principals and duplicates.
            /// </summary>
            protected void AddRelatedObjects(IList<SDK.AdmObjectReference> values, Models.DisplayData.RelatedObjectType type)
            {
                if (!Context.RelatedObjectShouldBeAdded || values == null || values.Count == 0)
                {
                    return;
                }

                var filteredValues = new List<Models.DirectoryObjectKey>(values.Count);
                var uniqueValues = new HashSet<Models.DirectoryObjectKey>(values.Count);

                foreach (var reference in values)
                {
                    SDK.Sid objectSid;

                    // A reference whose SID fails to parse is kept. Only SIDs that parse and
                    // belong to well-known principals are skipped.
                    if (!SDK.Sid.TryParse(reference.ObjectSid, out objectSid) || !Utils.WellKnownSecurityPrincipalInfo.IsWellKnown(objectSid))
                    {
                        var key = SDK.AdmObjectReferenceExtensions.ToDirectoryObjectKey(reference, false);

                        // HashSet.Add returns false for a key already seen, so duplicates are
                        // dropped while the list keeps first-seen order. Null keys are skipped.
                        if (key != null && uniqueValues.Add(key))
                        {
                            filteredValues.Add(key);
                        }
                    }
                }

                if (filteredValues.Count > 0)
                {
                    this.Context.ResultBuilder.AddRelatedObjects(filteredValues.ToArray(), type);
                }
            }

            /// <summary>
            /// Describes send-on-behalf and send-as grants with allow and deny wording.
            /// Mailbox-type overrides append mailbox rights to this builder.
            /// </summary>
            protected virtual OperationItemGroupBuilder BuildDelegationGroup(SDK.Exchange.AdmExchangeMailParameters mailParameters)
            {
                var group = this.Context.ResultBuilder.CreateItemGroup(Res.ActionNameTemplates.Delegation);

                if (mailParameters.GrantSendOnBehalfToModificationEnabled)
                {
                    // The allow and deny templates replace the default add and remove templates,
                    // so additions read as granting and removals as denying.
                    var sendOnBehalfOf = new FormatMultiValuePropertyParameters<SDK.AdmObjectReference>(
                        Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.SendOnBehalfOf,
                        mailParameters.GrantSendOnBehalfToInternal)
                    {
                        AddValuesTemplate = Res.ActionNameTemplates.AllowForTemplate,
                        RemoveValuesTemplate = Res.ActionNameTemplates.DenyForTemplate,
                        SplitAddRemoveDescriptions = !this.context.SingleLineFormat
                    };

                    AddSetPropertyNameValuesDescriptions(this.context, sendOnBehalfOf, group);

                    AddRelatedObjects(mailParameters.GrantSendOnBehalfToInternal, Models.DisplayData.RelatedObjectType.SendOnBehalf);
                }

                if (mailParameters.SendAsModificationEnabled)
                {
                    var sendAs = new FormatMultiValuePropertyParameters<SDK.AdmObjectReference>(
                        Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.SendAs,
                        mailParameters.SendAsInternal)
                    {
                        AddValuesTemplate = Res.ActionNameTemplates.AllowForTemplate,
                        RemoveValuesTemplate = Res.ActionNameTemplates.DenyForTemplate,
                        SplitAddRemoveDescriptions = !this.context.SingleLineFormat
                    };

                    AddSetPropertyNameValuesDescriptions(this.context, sendAs, group);

                    AddRelatedObjects(mailParameters.SendAsInternal, Models.DisplayData.RelatedObjectType.SendAs);
                }

                return group;
            }

			/// <summary>
			/// Builds a one-item group titled with the mail tip name, holding the tip text.
			/// </summary>
			private Models.DisplayData.OperationItemGroupDto BuildMailTipGroup(String mailTipValue)
			{
				var groupBuilder = this.Context.ResultBuilder.CreateItemGroup(Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.MailTip);

				// HTML tags are removed before display, so only the text of the tip is shown.
				groupBuilder.AddItem(FormatSetPropertyNameValue(Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.MailTip,
					Utils.FormattedMessageUtils.RemoveHtmlTags(mailTipValue),
					context.Formatter));

				return groupBuilder.GetResult();
			}

            /// <summary>
            /// Object overload: converts the value according to the syntax and then delegates to
            /// the string overload.
            /// </summary>
            protected static Models.DisplayData.OperationItemDto FormatSetPropertyNameValue(string propertyDisplayName,
                object value, Schema.Syntax propertySyntax, Utils.OperationNameFormatter formatter)
            {
                string settedValue;

                // DateTime.MinValue is treated like null, so an unset date is shown with the clear
                // wording rather than as the minimum date.
                if (value == null || value is System.DateTime && Object.Equals(value, System.DateTime.MinValue))
                {
                    settedValue = null;
                }
                else
                {
                    settedValue = FormatPropertyValue(value, propertySyntax);
                }

                return FormatSetPropertyNameValue(propertyDisplayName, settedValue, formatter);
            }

            /// <summary>
            /// A null or empty value yields the clear wording with only the property name. Any
            /// other value yields the set wording, with both name and value enclosed by the
            /// formatter.
            /// </summary>
            protected static Models.DisplayData.OperationItemDto FormatSetPropertyNameValue(
                string propertyDisplayName, string value, Utils.OperationNameFormatter formatter)
            {
                var formattedName = formatter.EnclosePropertyName(propertyDisplayName);

                if (String.IsNullOrEmpty(value))
                {
                    return new Models.DisplayData.OperationItemDto
                    {
                        Xml = String.Format(CultureInfo.CurrentCulture,
                            Res.ActionNameTemplates.ClearPropertyPresentSpecific,
                            formattedName)
                    };
                }
                else
                {
                    var formattedValue = formatter.EnclosePropertyValue(value);

                    return new Models.DisplayData.OperationItemDto
                    {
                        Xml = String.Format(CultureInfo.CurrentCulture,
                            Res.ActionNameTemplates.SetPropertyPresentSpecific,
                            formattedName,
                            formattedValue)
                    };
                }
            }

			/// <summary>
			/// Without a syntax, object references print their custom id or their own text and any
			/// other value prints its ToString. With a syntax, the shared property value formatter
			/// does the conversion.
			/// </summary>
			protected static string FormatPropertyValue(object value, Schema.Syntax syntax)
			{
				if (syntax == null)
				{
					SDK.AdmObjectReference objectReference = value as SDK.AdmObjectReference;

					if (objectReference != null)
					{
						SDK.AdmObjectReferenceCustomId customId = new SDK.AdmObjectReferenceCustomId();

						// An UnknownObjectId that parses as a custom id wins over the reference's
						// normal text.
						if (!string.IsNullOrEmpty(objectReference.UnknownObjectId) && SDK.AdmObjectReferenceCustomId.TryParse(objectReference.UnknownObjectId, out customId))
						{
							return customId.Id;
						}

						return objectReference.ToString(SDK.Utils.ServiceContext.Instance);
					}

					// A null value becomes an empty string, which the string overload then shows
					// with the clear wording.
					return value != null ? value.ToString() : string.Empty;
				}

				return Utils.PropertyValueFormatter.ConvertValueToString(value, syntax);
			}

			/// <summary>
			/// Uses the custom formatter when one is given, and otherwise the syntax-less
			/// formatting above.
			/// </summary>
			private static string FormatPropertyValue(object value, IValueFormatter valueFormatter)
			{
				if (valueFormatter == null)
				{
					return FormatPropertyValue(value, (Schema.Syntax)null);
				}

				return valueFormatter.ConvertToString(value);
			}

            /// <summary>
            /// A null reference is shown with the clear wording; otherwise the reference's text
            /// through the service context is used.
            /// </summary>
            protected static Models.DisplayData.OperationItemDto FormatSetObjectNameValue(string propertyDisplayName,
                SDK.AdmObjectReference objectReference, Utils.OperationNameFormatter formatter)
            {
                if (objectReference == null)
                {
                    return FormatSetPropertyNameValue(propertyDisplayName, (string)null, formatter);
                }
                else
                {
                    return FormatSetPropertyNameValue(propertyDisplayName,
                        objectReference.ToString(SDK.Utils.ServiceContext.Instance), formatter);
                }
            }

			/// <summary>
			/// Turns a multi-valued modification into items: a clear or fixed description for empty
			/// values, one item for a full override, or add and remove segments for incremental
			/// changes.
			/// </summary>
			protected static void AddSetPropertyNameValuesDescriptions<T>(
				DisplayData.BuildDisplayDataContext context,
				FormatMultiValuePropertyParameters<T> parameters,
				OperationItemGroupBuilder groupBuilder)
				where T : ICloneable
			{
                string formattedPropertyName = context.Formatter.EnclosePropertyName(parameters.PropertyDisplayName);

                // Null values, or an override with no items, produce one item: the empty-values
                // text as a set value when given, else the clear wording. An incremental
                // collection with no items produces nothing.
                if (parameters.Values == null || (parameters.Values.OverrideOldValues && parameters.Values.Count == 0))
				{
					if (parameters.EmptyValuesDescription != null)
					{
                        groupBuilder.AddItem(
							String.Format(CultureInfo.CurrentCulture, 
							Res.ActionNameTemplates.SetPropertyPresentSpecific, 
							formattedPropertyName,
							context.Formatter.EnclosePropertyValue(parameters.EmptyValuesDescription)));
					}
					else
					{
						groupBuilder.AddItem(
							String.Format(CultureInfo.CurrentCulture,
							Res.ActionNameTemplates.ClearPropertyPresentSpecific,
							formattedPropertyName));
					}
				}
				else
				{
					if (parameters.Values.OverrideOldValues)
					{
                        // An override formats all of its items with AddValueCustomFormatter, since
                        // every item in it is being set.
                        string descValues = FormatPropertyValues(parameters.Values.ToItems(), context, parameters.AddValueCustomFormatter);

                        // The override template takes the property name first and the values
                        // second, the reverse of the add and remove templates below.
                        groupBuilder.AddItem(
							String.Format(CultureInfo.CurrentCulture, 
                                    parameters.OverrideValuesTemplate,
								formattedPropertyName,
								descValues));
					}
					else if (parameters.Values.Count > 0)
                    {
                        var toAdd = new List<T>();
                        var toDelete = new List<T>();

                        // Any operation other than APPEND is treated as a removal.
                        foreach (var val in parameters.Values)
                        {
							if (val.Operation == Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
							{
								toAdd.Add(val.Value);
							}
							else
							{
								toDelete.Add(val.Value);
							}
                        }

						string addSegment = null;
						if (toAdd.Count > 0)
						{
							string values = FormatPropertyValues(toAdd, context, parameters.AddValueCustomFormatter);

							addSegment = String.Format(CultureInfo.CurrentCulture, 
									parameters.AddValuesTemplate,
								values,
								formattedPropertyName);
                        }

						string removeSegment = null;
						if (toDelete.Count > 0)
						{
                            string values = FormatPropertyValues(toDelete, context, parameters.RemoveValueCustomFormatter);

							removeSegment = String.Format(CultureInfo.CurrentCulture,
                                    parameters.RemoveValuesTemplate,
								values,
								formattedPropertyName);
						}

						// When split is on, adds and removes each become a separate item wrapped
						// by ModifyPropertyColonTemplate. Otherwise they are joined with "; "
						// inside one ModifyPropertyBracketsTemplate item. Example: one add and one
						// remove give two items when split and one item when not.
						if (parameters.SplitAddRemoveDescriptions)
						{
							if (!String.IsNullOrEmpty(addSegment))
							{
								string addDesc = String.Format(
									CultureInfo.CurrentCulture,
									Res.ActionNameTemplates.ModifyPropertyColonTemplate,
									formattedPropertyName, 
                                    addSegment);

                                groupBuilder.AddItem(addDesc);
							}

							if (!String.IsNullOrEmpty(removeSegment))
							{
								string removeDesc = String.Format(
									CultureInfo.CurrentCulture,
									Res.ActionNameTemplates.ModifyPropertyColonTemplate,
									formattedPropertyName, 
                                    removeSegment);

                                groupBuilder.AddItem(removeDesc);
							}
						}
						else
						{
							StringBuilder sb = new StringBuilder();

							if (!String.IsNullOrEmpty(addSegment))
							{
								sb.Append(addSegment);
							}

							if (!String.IsNullOrEmpty(removeSegment))
							{
								if (sb.Length > 0)
								{
									sb.Append("; ");
								}
								sb.Append(removeSegment);
							}

							string desc = String.Format(
								CultureInfo.CurrentCulture,
								Res.ActionNameTemplates.ModifyPropertyBracketsTemplate,
								formattedPropertyName, 
                                sb);

                            groupBuilder.AddItem(desc);
						}
                    }
				}
			}

			/// <summary>
			/// Joins the formatted values for display and expects at least one value; all callers
			/// pass non-empty lists. Example: values a, b, c give a, then ", " and b, then the
			/// localized "and" text followed by c, with each value enclosed by the formatter.
			/// </summary>
			private static string FormatPropertyValues(IList values, 
				DisplayData.BuildDisplayDataContext context,
				IValueFormatter valueFormatter)
			{
                // A single value is returned enclosed, without any separator or "and" text.
                if (values.Count == 1)
                {
                    string value = FormatPropertyValue(values[0], valueFormatter);

                    return context.Formatter.EnclosePropertyValue(value);
                }

                StringBuilder builder = new StringBuilder();

                // The loop stops before the last value, which is appended after the "and" text.
                for (int i = 0; i < values.Count - 1; i++)
                {
                    if (i != 0)
                    {
                        builder.Append(", ");
                    }

                    string value = context.Formatter.EnclosePropertyValue(FormatPropertyValue(values[i], valueFormatter));

                    builder.Append(value);
                }

                builder.Append(Res.ActionNameTemplates.SetPropertiesActionAnd);

                string lastValue = context.Formatter.EnclosePropertyValue(FormatPropertyValue(values[values.Count - 1], valueFormatter));

                builder.Append(lastValue);

                return builder.ToString();
            }

			/// <summary>
			/// Describes mailbox ownership and mailbox permission changes. Both the mailbox builder
			/// and the resource mailbox builder use it inside their delegation groups.
			/// </summary>
			protected class MailboxRightsFormatter
			{
				private readonly DisplayData.BuildDisplayDataContext context;

				public MailboxRightsFormatter(DisplayData.BuildDisplayDataContext context)
				{
					this.context = context;
				}

				/// <summary>
				/// Owner first, then the full permission set, then individual permission changes.
				/// Each step adds items only when its own flag is set or its data is present.
				/// </summary>
				public void AddModificationDescriptions(SDK.Exchange.AdmExchangeMailboxRights mailboxRights, OperationItemGroupBuilder groupBuilder)
				{
					AddMailboxOwnerModificationDescriptions(mailboxRights, groupBuilder);
					AddSetMailboxRightsDescriptions(mailboxRights, groupBuilder);
                    AddMailboxRightsModificationDescription(mailboxRights, groupBuilder);
				}

				private void AddMailboxOwnerModificationDescriptions(SDK.Exchange.AdmExchangeMailboxRights mailboxRights,
					OperationItemGroupBuilder groupBuilder)
				{
					if (mailboxRights.OwnerModificationEnabled)
					{
						groupBuilder.AddItem(
							FormatSetPropertyNameValue(
								Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.MailboxOwner,
								mailboxRights.OwnerInternal,
								null,
								context.Formatter));
					}
				}

				/// <summary>
				/// Describes replacing the whole permission set. An empty set yields a null
				/// description, which shows as the clear wording.
				/// </summary>
				private void AddSetMailboxRightsDescriptions(SDK.Exchange.AdmExchangeMailboxRights mailboxRights,
					OperationItemGroupBuilder groupBuilder)
				{
					if (mailboxRights.PermissionsModificationEnabled)
					{
						var permissions = mailboxRights.GetPermissionsInternal();
						string grantedToDescription = null;

						if (permissions.Length > 0)
						{
							var builder = new StringBuilder();
							for (int i = 0; i < permissions.Length; i++)
							{
								var permission = permissions[i];
                                // The auto-mapping setting for each trustee is looked up and
                                // passed into the permission's text, so the grant description
                                // includes it.
                                var autoMapping = mailboxRights.GetAutoMappingModification(permission.TrusteeInternal);
								builder.Append(permissions[i].ToString(SDK.Utils.ServiceContext.Instance, autoMapping));

								if (i != permissions.Length - 1)
								{
									builder.Append(", ");
								}
							}

							// Trustees of the full set are reported as related objects only when
							// the context asks for them.
							if (context.RelatedObjectShouldBeAdded)
							{
								AddRelatedObjects(permissions);
							}

							grantedToDescription = builder.ToString();
						}

						groupBuilder.AddItem(
							FormatSetPropertyNameValue(
								Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.MailboxRights,
								grantedToDescription,
								context.Formatter));
					}
				}

				/// <summary>
				/// Describes individual permission additions and removals. With no modifications,
				/// nothing is added.
				/// </summary>
				private void AddMailboxRightsModificationDescription(SDK.Exchange.AdmExchangeMailboxRights mailboxRights,
					OperationItemGroupBuilder groupBuilder)
				{
					var modifications = mailboxRights.GetModificationsInternal();

					if (modifications == null || modifications.Length == 0)
					{
						return;
					}

					var permissionsToAdd = new List<SDK.Exchange.AdmExchangeMailboxPermission>(modifications.Length);

					// In multi-line format each modification becomes its own item with the add or
					// remove template.
					if (!context.SingleLineFormat)
					{
						foreach (var modification in modifications)
						{
							permissionsToAdd.Add(modification.PermissionInternal);

							string cmd;
							// Auto-mapping is looked up only for additions; removals pass null.
							bool? autoMapping = null;

							if (modification.Operation == Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
							{
								cmd = Res.ActionNameTemplates.AddForTemplate;
                                autoMapping = mailboxRights.GetAutoMappingModification(modification.PermissionInternal.TrusteeInternal);
							}
							else
							{
								cmd = Res.ActionNameTemplates.RemoveForTemplate;
							}

							string desc = string.Format(
								CultureInfo.CurrentCulture,
								cmd,
								context.Formatter.EnclosePropertyName(Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.MailboxRights),
								context.Formatter.EnclosePropertyValue(
									modification.PermissionInternal.ToString(SDK.Utils.ServiceContext.Instance, autoMapping)));

							groupBuilder.AddItem(desc);
						}
					}
					else
					{
						// In single-line format, additions and removals are gathered into two
						// comma-separated lists that end up in one bracketed item.
						var grantedToDescriptionTemplate = new StringBuilder();
						var removedGrantedToDescriptionTemplate = new StringBuilder();

						foreach (var modification in modifications)
						{
							permissionsToAdd.Add(modification.PermissionInternal);

							if (modification.Operation == Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
							{
								if (grantedToDescriptionTemplate.Length > 0)
								{
									grantedToDescriptionTemplate.Append(", ");
								}

								var autoMapping = mailboxRights.GetAutoMappingModification(modification.PermissionInternal.TrusteeInternal);
								grantedToDescriptionTemplate.Append(
									context.Formatter.EnclosePropertyValue(modification.PermissionInternal.ToString(SDK.Utils.ServiceContext.Instance, autoMapping)));
							}
							else
							{
								if (removedGrantedToDescriptionTemplate.Length > 0)
								{
									removedGrantedToDescriptionTemplate.Append(", ");
								}

								// Removed permissions are rendered with the permission's
								// parameterless ToString, without the service context or
								// auto-mapping.
								removedGrantedToDescriptionTemplate.Append(
									context.Formatter.EnclosePropertyValue(modification.Permission.ToString()));
							}
						}

						// Example: two additions and one removal give the add segment listing both
						// additions, then "; ", then the remove segment.
						StringBuilder desciptionBuilder = new StringBuilder();
						bool appendSeparator = false;
						if (grantedToDescriptionTemplate.Length > 0)
						{
							desciptionBuilder.AppendFormat(
								CultureInfo.CurrentCulture,
								Res.ActionNameTemplates.AddMultiValuedTemplate,
								grantedToDescriptionTemplate);

							appendSeparator = true;
						}

						if (removedGrantedToDescriptionTemplate.Length > 0)
						{
							if (appendSeparator)
							{
								desciptionBuilder.Append("; ");
							}

							desciptionBuilder.AppendFormat(
								CultureInfo.CurrentCulture,
								Res.ActionNameTemplates.RemoveMultiValuedTemplate,
								removedGrantedToDescriptionTemplate);
						}

						string desc = string.Format(
							CultureInfo.CurrentCulture,
							Res.ActionNameTemplates.ModifyPropertyBracketsTemplate,
							context.Formatter.EnclosePropertyName(Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.MailboxRights),
							desciptionBuilder);

						groupBuilder.AddItem(desc);
					}

					// Trustees of both added and removed permissions are passed on, since
					// permissionsToAdd collects every modification.
					if (context.RelatedObjectShouldBeAdded)
					{
						AddRelatedObjects(permissionsToAdd.ToArray());
					}
				}

				/// <summary>
				/// Reports trustees as related objects of type Trustee, skipping well-known
				/// security principals.
				/// </summary>
				private void AddRelatedObjects(SDK.Exchange.AdmExchangeMailboxPermission[] modifications)
				{
					if (!this.context.RelatedObjectShouldBeAdded || modifications.Length == 0)
					{
						return;
					}

					List<Models.DirectoryObjectKey> addedRightsObjects = new List<Models.DirectoryObjectKey>(modifications.Length);
					List<Models.DirectoryObjectKey> removedRightsObjects = new List<Models.DirectoryObjectKey>(modifications.Length);

					foreach (var permission in modifications)
					{
						SDK.Sid trusteeSid;

						if (!SDK.Sid.TryParse(permission.TrusteeInternal.ObjectSid, out trusteeSid) || !Utils.WellKnownSecurityPrincipalInfo.IsWellKnown(trusteeSid))
						{
							// Exact equality with FULL_ACCESS in any of the four rights fields
							// sends the trustee to the first list; every other trustee goes to the
							// second. Both lists are reported with the Trustee type, the first
							// before the second, and neither is de-duplicated.
							if (permission.AllowedRights == Exchange.ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_FULL_ACCESS
								|| permission.DeniedRights == Exchange.ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_FULL_ACCESS
								|| permission.InheritedAllowedRights == Exchange.ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_FULL_ACCESS
								|| permission.InheritedDeniedRights == Exchange.ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_FULL_ACCESS)
							{
								var objectKey = SDK.AdmObjectReferenceExtensions.ToDirectoryObjectKey(permission.TrusteeInternal, false);

								if (objectKey != null)
								{
									addedRightsObjects.Add(objectKey);
								}
							}
							else
							{
								var objectKey = SDK.AdmObjectReferenceExtensions.ToDirectoryObjectKey(permission.TrusteeInternal, false);

								if (objectKey != null)
								{
									removedRightsObjects.Add(objectKey);
								}
							}
						}
					}

					if (addedRightsObjects.Count > 0)
					{
						this.context.ResultBuilder.AddRelatedObjects(addedRightsObjects.ToArray(), Models.DisplayData.RelatedObjectType.Trustee);
					}

					if (removedRightsObjects.Count > 0)
					{
						this.context.ResultBuilder.AddRelatedObjects(removedRightsObjects.ToArray(), Models.DisplayData.RelatedObjectType.Trustee);
					}
				}
			}
        }

		/// <summary>
		/// Builder for mailbox parameters: adds features, storage quotas, automatic replies,
		/// calendar settings and calendar permissions to the common groups, and mailbox rights to
		/// delegation.
		/// </summary>
		private class SetMailboxParametersDescriptionBuilder : SetMailParametersDescriptionBuilder
		{
			public SetMailboxParametersDescriptionBuilder(DisplayData.BuildDisplayDataContext context)
				: base(context)
			{
			}

			public override void BuildDescription(SDK.Exchange.AdmExchangeMailParameters mailParameters)
			{
				// The common groups come first, so mailbox-only groups always follow delegation.
				base.BuildDescription(mailParameters);

                var mailboxParameters = mailParameters as SDK.Exchange.AdmExchangeMailboxParameters;

				// Parameters of another class get only the common groups.
				if (mailboxParameters == null)
				{
					return;
				}

				var group = BuildFeaturesGroup(mailboxParameters);

				AddGroup(group);

				// Storage quotas need both ContainsModifications and IsModificationEnabled, while
				// the following groups check a single flag each.
				if (mailboxParameters.StorageQuotasInternal.ContainsModifications && mailboxParameters.StorageQuotasInternal.IsModificationEnabled)
				{
					var storageQuotasGroup = BuildStorageQuotasGroup(mailboxParameters.StorageQuotasInternal);

					AddGroup(storageQuotasGroup);
				}

                if (mailboxParameters.AutoReplyConfigurationModificationEnabled)
				{
                    var automaticRepliesGroup = BuildAutomaticRepliesGroup(mailboxParameters.AutoReplyConfigurationInternal);

					AddGroup(automaticRepliesGroup);
				}

                if (mailboxParameters.CalendarSettingsModificationEnabled)
				{
                    var calendarSettingsGroup = BuildCalendarSettingsGroup(mailboxParameters.CalendarSettingsInternal);

                    AddGroup(calendarSettingsGroup);
				}

                if (mailboxParameters.CalendarPermissionsModificationEnabled)
                {
                    var calendarPermissionsGroup = BuildCalendarPermissionsGroup(mailboxParameters.CalendarPermissionsInternal);

                    AddGroup(calendarPermissionsGroup);
                }
			}

			/// <summary>
			/// Mailbox rights are appended after the send-on-behalf and send-as items of the base
			/// delegation group.
			/// </summary>
			protected override OperationItemGroupBuilder BuildDelegationGroup(SDK.Exchange.AdmExchangeMailParameters mailParameters)
			{
				OperationItemGroupBuilder groupBuilder = base.BuildDelegationGroup(mailParameters);
                var mailboxParameters = mailParameters as SDK.Exchange.AdmExchangeMailboxParameters;

                if (mailboxParameters == null)
				{
					return groupBuilder;
				}

                if (mailboxParameters.MailboxRightsModificationEnabled)
				{
					MailboxRightsFormatter formatter = new MailboxRightsFormatter(this.Context);

                    formatter.AddModificationDescriptions(mailboxParameters.MailboxRightsInternal, groupBuilder);
				}

				return groupBuilder;
			}

            /// <summary>
            /// Lists the policy assignments first, then the per-feature modifications in collection
            /// order.
            /// </summary>
            private Models.DisplayData.OperationItemGroupDto BuildFeaturesGroup(SDK.Exchange.AdmExchangeMailboxParameters mailboxParameters)
			{
			    var groupBuilder = this.Context.ResultBuilder.CreateItemGroup(Res.ActionNameTemplates.MailboxFeatures);

				if (mailboxParameters.SharingPolicyModificationEnabled)
				{
					groupBuilder.AddItem(
						FormatSetObjectNameValue(
							Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.FederatedSharingPolicy,
							mailboxParameters.SharingPolicyInternal,
							Context.Formatter));
				}

				if (mailboxParameters.ManagedFolderMailboxPolicyModificationEnabled)
				{
					groupBuilder.AddItem(
						FormatSetObjectNameValue(
							Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.ManagedFolderMailboxPolicy,
							mailboxParameters.ManagedFolderMailboxPolicyInternal,
							Context.Formatter));
				}

				if (mailboxParameters.RoleAssignmentPolicyModificationEnabled)
				{
					groupBuilder.AddItem(
						FormatSetObjectNameValue(
							Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.RoleAssignmentPolicy,
							mailboxParameters.RoleAssignmentPolicyInternal,
							Context.Formatter));
				}

				if (mailboxParameters.AddressBookPolicyModificationEnabled)
				{
					groupBuilder.AddItem(
						FormatSetObjectNameValue(
							Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.AddressBookPolicy,
							mailboxParameters.AddressBookPolicyInternal,
							Context.Formatter));
				}

				if (mailboxParameters.RetentionPolicyModificationEnabled)
				{
					groupBuilder.AddItem(
						FormatSetObjectNameValue(
							Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.RetentionPolicy,
							mailboxParameters.RetentionPolicyInternal,
							Context.Formatter));
				}

				if (mailboxParameters.MailboxFeaturesInternal.IsModificationEnabled)
				{
					foreach (SDK.Exchange.AdmExchangeMailboxFeature feature in mailboxParameters.MailboxFeaturesInternal)
					{
						// OUTLOOKAPP is skipped here because the ACTIVESYNC branch below describes
						// it. It is described only through that branch.
						if (feature.FeatureType == Exchange.ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OUTLOOKAPP)
						{
							continue;
						}

						if (feature.FeatureType == Exchange.ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC)
						{
							// The presence of OUTLOOKAPP in the collection switches the ACTIVESYNC
							// wording to the useExchange2013Syntax form.
							bool useExchange2013Syntax = mailboxParameters.MailboxFeaturesInternal.Contains(
								Exchange.ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OUTLOOKAPP);

							if (feature.ContainsModifications)
							{
                                // The ACTIVESYNC formatter is built directly rather than through
                                // CreateFormatter, because CreateFormatter passes false and could
                                // not carry the flag.
                                var formatter = new ActiveSyncFeatureModificationFormatter(useExchange2013Syntax);

								formatter.AddModificationDescriptions(this.Context, feature, groupBuilder);
							}

							// The OUTLOOKAPP feature is described right after ACTIVESYNC, so the
							// two appear next to each other.
							if (useExchange2013Syntax)
							{
								var outlookFeature =
									mailboxParameters.MailboxFeaturesInternal[Exchange.ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OUTLOOKAPP];

								AddFeatureModificationsDescriptions(outlookFeature, groupBuilder);
							}

							continue;
						}

						AddFeatureModificationsDescriptions(feature, groupBuilder);
					}
				}

                return groupBuilder.GetResult();
			}

			/// <summary>
			/// Features without modifications are skipped. CreateFormatter throws
			/// ArgumentOutOfRangeException for a feature type it does not list.
			/// </summary>
			private void AddFeatureModificationsDescriptions(SDK.Exchange.AdmExchangeMailboxFeature feature, OperationItemGroupBuilder groupBuilder)
			{
				if (feature.ContainsModifications)
				{
					MailboxFeatureModificationFormatter formatter = MailboxFeatureModificationFormatter.CreateFormatter(feature.FeatureType);

					formatter.AddModificationDescriptions(this.Context, feature, groupBuilder);
				}
			}

            /// <summary>
            /// Describes quota defaults, the three quota limits, deleted-item retention and
            /// retention until backup, each gated by its own flag.
            /// </summary>
            private Models.DisplayData.OperationItemGroupDto BuildStorageQuotasGroup(SDK.Exchange.AdmExchangeStorageQuotas storageQuotas)
			{
				var groupBuilder = this.Context.ResultBuilder.CreateItemGroup(Res.ActionNameTemplates.StorageQuotas);

				if (storageQuotas.UseDatabaseQuotaDefaultsModificationEnabled)
				{
					// Each limit is shown through its own ToString; a null limit shows the clear
					// wording.
					groupBuilder.AddItem(FormatSetPropertyNameValue(
						Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.UseDefaultStorageQuotas,
						storageQuotas.UseDatabaseQuotaDefaults,
						Schema.Syntax.Boolean,
						this.Context.Formatter));
				}

				if (storageQuotas.IssueWarningQuotaModificationEnabled)
				{
					groupBuilder.AddItem(FormatSetPropertyNameValue(
						Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.IssueWarningQuota,
						storageQuotas.IssueWarningQuotaInternal,
						null,
						this.Context.Formatter));
				}

				if (storageQuotas.ProhibitSendQuotaModificationEnabled)
				{
					groupBuilder.AddItem(FormatSetPropertyNameValue(
						Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.ProhibitSendQuota,
						storageQuotas.ProhibitSendQuotaInternal,
						null,
						this.Context.Formatter));
				}

				if (storageQuotas.ProhibitSendReceiveQuotaModificationEnabled)
				{
					groupBuilder.AddItem(FormatSetPropertyNameValue(
						Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.ProhibitSendReceiveQuota,
						storageQuotas.ProhibitSendReceiveQuotaInternal,
						null,
						this.Context.Formatter));
				}

				if (storageQuotas.DeletedItemRetentionModificationEnabled)
				{
					groupBuilder.AddItem(FormatSetPropertyNameValue(
						Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.UseDefaultSettingsDeletedItemRetention,
						storageQuotas.UseDatabaseRetentionDefaults,
						Schema.Syntax.Boolean,
						this.Context.Formatter));
				}

				if (storageQuotas.RetainDeletedItemsForModificationEnabled)
				{
					string value = null;

					// No value gives null and so the clear wording. Exactly 1 uses the OneDay
					// text, and any other number fills DaysTemplate, e.g. 14 becomes the template
					// with 14.
					if (storageQuotas.RetainDeletedItemsForInternal.HasValue)
					{
						if (storageQuotas.RetainDeletedItemsForInternal.Value == 1)
						{
							value = Res.ActionNameTemplates.OneDay;
						}
						else
						{
							value = String.Format(
								CultureInfo.CurrentCulture,
								Res.ActionNameTemplates.DaysTemplate,
								storageQuotas.RetainDeletedItemsForInternal.Value);
						}
					}

					groupBuilder.AddItem(
						FormatSetPropertyNameValue(
						Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.KeepDeletedItemsFor,
						value,
						this.Context.Formatter));
				}

				// Retention until backup is shown only when retention is being changed and
				// database defaults are not used, because it applies only to custom retention.
				if (storageQuotas.DeletedItemRetentionModificationEnabled && !storageQuotas.UseDatabaseRetentionDefaults)
				{
					groupBuilder.AddItem(FormatSetPropertyNameValue(
						Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.RetainDeletedItemsUntilBackup,
						storageQuotas.RetainDeletedItemsUntilBackup,
						Schema.Syntax.Boolean,
						this.Context.Formatter));
				}

				return groupBuilder.GetResult();
			}

            /// <summary>
            /// Describes automatic replies. A null configuration or the disabled state yields only
            /// a disable item; otherwise the state, messages and scheduled-only options follow.
            /// </summary>
            private Models.DisplayData.OperationItemGroupDto BuildAutomaticRepliesGroup(SDK.Exchange.AdmExchangeMailboxAutoReplyConfiguration value)
            {
                var groupBuilder = this.Context.ResultBuilder.CreateItemGroup(Res.ActionNameTemplates.AutomaticRepliesOof);

				// Returning early keeps the messages and options of a disabled configuration out
				// of the description.
				if (value == null || value.AutoReplyState == Exchange.ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_DISABLED)
				{
					groupBuilder.AddItem(String.Format(CultureInfo.CurrentCulture,
						Res.ActionNameTemplates.DisableTemplate,
						this.Context.Formatter.EnclosePropertyName(
							Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.AutomaticReplies)));

					return groupBuilder.GetResult();
				}

				string status = String.Format(CultureInfo.CurrentCulture,
					Res.ActionNameTemplates.EnableTemplate,
					this.Context.Formatter.EnclosePropertyName(
						Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.AutomaticReplies));

				groupBuilder.AddItem(status);

				// Start and end times are shown only for the scheduled state; a DateTime.MinValue
				// time shows the clear wording.
				if (value.AutoReplyState == Exchange.ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_SCHEDULED)
				{
					groupBuilder.AddItem(FormatSetPropertyNameValue(
						Res.ActionNameTemplates.StartTime,
						value.StartTime,
						Schema.Syntax.Date,
						this.Context.Formatter));

					groupBuilder.AddItem(FormatSetPropertyNameValue(
						Res.ActionNameTemplates.EndTime,
						value.EndTime,
						Schema.Syntax.Date,
						this.Context.Formatter));
				}

				// The inside-organization message is always shown once replies are enabled, with
				// HTML tags removed.
				groupBuilder.AddItem(FormatSetPropertyNameValue(Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.InsideOrganizationMessage,
                    Utils.FormattedMessageUtils.RemoveHtmlTags(value.InternalMessage),
					this.Context.Formatter));

				string externalMessageOption;

				// An audience value not in the switch shows Boolean.FalseString, the text "False".
				switch (value.ExternalAudience)
				{
					case Exchange.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_NONE:
						externalMessageOption = Res.ActionNameTemplates.NoSenders;
						break;
					case Exchange.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_KNOWN:
						externalMessageOption = Res.ActionNameTemplates.SenderFromContactsList;
						break;
					case Exchange.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ALL:
						externalMessageOption = Res.ActionNameTemplates.AllSenders;
						break;
					default:
						externalMessageOption = Boolean.FalseString;
						break;
				}

				groupBuilder.AddItem(FormatSetPropertyNameValue(
					Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.SendAutomaticRepliesOutsideMyOrganization,
					externalMessageOption,
					this.Context.Formatter));

				// The outside message is shown only when external senders receive replies, i.e.
				// the audience is not NONE.
				if (value.ExternalAudience != Exchange.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_NONE)
				{
					groupBuilder.AddItem(FormatSetPropertyNameValue(
                        Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.OutsideOrganizationMessage,
                        Utils.FormattedMessageUtils.RemoveHtmlTags(value.ExternalMessage),
						this.Context.Formatter));
				}

				// Auto-decline, meeting cancellation and calendar blocking are described only for
				// the scheduled state, and each only when it is switched on.
				if (value.AutoReplyState == Exchange.ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_SCHEDULED)
				{
					if (value.AutoDeclineNewRequests)
					{
						groupBuilder.AddItem(FormatSetPropertyNameValue(
							Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.AutoDeclineNewRequests,
							Res.Strings.Yes,
							Context.Formatter));
					}

					if (value.CancelMeetings)
					{
						string replyType;

						// A cancellation message type outside the three known values throws
						// NotSupportedException, which aborts building the whole description.
						switch (value.CancelMeetingMessageType)
						{
							case Exchange.ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_ENUM.ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_INTERNAL:
								replyType = Res.ActionNameTemplates.InsideMyOrganizationReply;
								break;
							case Exchange.ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_ENUM.ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_EXTERNAL:
								replyType = Res.ActionNameTemplates.OutsideMyOrganizationReply;
								break;
							case Exchange.ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_ENUM.ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_CUSTOM:
								replyType = Utils.FormattedMessageUtils.RemoveHtmlTags(value.CancelMeetingMessage);
								break;
							default:
								throw new NotSupportedException();
						}

						string replyTypeSegment = this.Context.Formatter.EnclosePropertyValue(replyType);
						string options = String.Format(CultureInfo.CurrentCulture,
							Res.ActionNameTemplates.CancelMeetingMessageFromTemplate, replyTypeSegment);
									
									
						groupBuilder.AddItem(options);
					}

					// The event title is enclosed as a value and placed into the block-calendar
					// template.
					if (value.BlockCalendar)
					{
						string eventTitle = this.Context.Formatter.EnclosePropertyValue(value.BlockCalendarEventTitle);

						string options = String.Format(
							CultureInfo.CurrentCulture,
							Res.ActionNameTemplates.BlockCalendarTemplate,
							eventTitle);

						groupBuilder.AddItem(options);
					}
				}

				return groupBuilder.GetResult();
            }

            /// <summary>
            /// Describes the calendar attendant. A null value or NONE processing yields a disable
            /// item; otherwise an enable item and four true/false settings follow, without checking
            /// individual flags.
            /// </summary>
            private Models.DisplayData.OperationItemGroupDto BuildCalendarSettingsGroup(SDK.Exchange.AdmExchangeMailboxCalendarSettings value)
			{
				var groupBuilder = this.Context.ResultBuilder.CreateItemGroup(Res.ActionNameTemplates.CalendarSettings);

				if (value == null || value.AutomateProcessing == Exchange.ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_ENUM.ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_NONE)
				{
					string desc = String.Format(CultureInfo.CurrentCulture,
						Res.ActionNameTemplates.DisableTemplate,
						this.Context.Formatter.EnclosePropertyName(
							Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.CalendarAttendant));

					groupBuilder.AddItem(desc);
				}
				else
				{
					string desc = String.Format(CultureInfo.CurrentCulture,
						Res.ActionNameTemplates.EnableTemplate,
						this.Context.Formatter.EnclosePropertyName(
							Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.CalendarAttendant));

					groupBuilder.AddItem(desc);

					groupBuilder.AddItem(FormatSetPropertyNameValue(
						Res.ActionNameTemplates.RemoveForwardedMeetingNotifications,
						value.RemoveForwardedMeetingNotifications,
						Schema.Syntax.Boolean,
						this.Context.Formatter));

					groupBuilder.AddItem(FormatSetPropertyNameValue(
						Res.ActionNameTemplates.RemoveOldMeetingMessages,
						value.RemoveOldMeetingMessages,
						Schema.Syntax.Boolean,
						this.Context.Formatter));

					groupBuilder.AddItem(FormatSetPropertyNameValue(
						Res.ActionNameTemplates.MarkNewMeetingRequestsAsTentative,
						value.AddNewRequestsTentatively,
						Schema.Syntax.Boolean,
						this.Context.Formatter));

					groupBuilder.AddItem(FormatSetPropertyNameValue(
						Res.ActionNameTemplates.ProcessExternalMeetingMessages,
						value.ProcessExternalMeetingMessages,
						Schema.Syntax.Boolean,
						this.Context.Formatter));
				}

				return groupBuilder.GetResult();
			}

            /// <summary>
            /// Describes calendar permission changes and reports the trustees as related objects of
            /// type Delegate.
            /// </summary>
            private Models.DisplayData.OperationItemGroupDto BuildCalendarPermissionsGroup(SDK.Exchange.AdmExchangeCalendarPermissionModificationCollection calendarPermissions)
			{
				var groupBuilder = this.Context.ResultBuilder.CreateItemGroup(Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.CalendarPermissions);

                // Added permissions are shown with their access level; removed ones show only the
                // trustee.
                var permissionsValueFormatter = new FormatMultiValuePropertyParameters<SDK.Exchange.AdmExchangeCalendarPermission>(
                    Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.CalendarPermissions,
                    calendarPermissions)
                {
                    AddValueCustomFormatter = new CalendarPermissionValueFormatter(true),
                    RemoveValueCustomFormatter = new CalendarPermissionValueFormatter(false),
                    SplitAddRemoveDescriptions = !Context.SingleLineFormat
                };

                AddSetPropertyNameValuesDescriptions(this.Context, permissionsValueFormatter, groupBuilder);

                AddRelatedObjects(calendarPermissions, Models.DisplayData.RelatedObjectType.Delegate);

                return groupBuilder.GetResult();
			}

            /// <summary>
            /// Calendar-permission variant of AddRelatedObjects: it takes trustees from the
            /// permissions, skips null trustees and well-known principals, and does no
            /// de-duplication.
            /// </summary>
            private void AddRelatedObjects(SDK.Exchange.MultiValuedParameterModificationCollection<SDK.Exchange.AdmExchangeCalendarPermission> values, Models.DisplayData.RelatedObjectType type)
            {
                if (!this.Context.RelatedObjectShouldBeAdded || values == null || values.Count == 0)
                {
                    return;
                }

                var internalItems = values.ToItems();
                var filteredValues = new List<Models.DirectoryObjectKey>(internalItems.Length);

                foreach (var item in internalItems)
                {
                    var reference = item.TrusteeInternal;

                    if (reference != null)
                    {
                        SDK.Sid objectSid;

                        if (!SDK.Sid.TryParse(reference.ObjectSid, out objectSid) || !Utils.WellKnownSecurityPrincipalInfo.IsWellKnown(objectSid))
                        {
                            filteredValues.Add(SDK.AdmObjectReferenceExtensions.ToDirectoryObjectKey(reference, false));
                        }
                    }
                }

                if (filteredValues.Count > 0)
                {
                    this.Context.ResultBuilder.AddRelatedObjects(filteredValues.ToArray(), type);
                }
            }

            /// <summary>
            /// Describes one mailbox feature: its enable or disable change with optional enable
            /// parameters, and its property changes folded into a single item. Subclasses supply
            /// the parameter and property details.
            /// </summary>
            private class MailboxFeatureModificationFormatter
            {
                /// <summary>
                /// Separates a parameter name from its value, and the general description from the
                /// property list in multi-line format.
                /// </summary>
                private const string enableParameterNameValueSeparator = ": ";
                private readonly string featureName;
                protected const string ParametersSeparator = ", ";

                protected MailboxFeatureModificationFormatter(string featureName)
                {
                    this.featureName = featureName;
                }

                /// <summary>
                /// Maps each feature type to its formatter. Several types share the plain base
                /// formatter with only a name, and any unlisted type throws
                /// ArgumentOutOfRangeException.
                /// </summary>
                public static MailboxFeatureModificationFormatter CreateFormatter(Exchange.ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM featureType)
                {
                    switch (featureType)
                    {
                        case Exchange.ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWA:
                            return new OwaMailboxFeatureModificationFormatter();
                        case Exchange.ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC:
                            return new ActiveSyncFeatureModificationFormatter(false);
                        case Exchange.ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UNIFIEDMESSAGING:
                            return new UMFeatureModificationFormatter();
                        case Exchange.ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_MAPI:
                            return new MailboxFeatureModificationFormatter(Res.ActionNameTemplates.MapiFeature);
                        case Exchange.ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_POP3:
                            return new ProtocolMailboxFeatureModificationFormatter(Res.ActionNameTemplates.Pop3FeatureName);
                        case Exchange.ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_IMAP:
                            return new ImapMailboxFeatureModificationFormatter();
                        case Exchange.ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE:
                            return new ArchiveMailboxFeatureModificationFormatter();
                        case Exchange.ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OMA:
                            return new MailboxFeatureModificationFormatter(Res.ActionNameTemplates.OmaFeature);
                        case Exchange.ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UIS:
                            return new MailboxFeatureModificationFormatter(Res.ActionNameTemplates.UisFeatureName);
                        case Exchange.ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UDN:
                            return new MailboxFeatureModificationFormatter(Res.ActionNameTemplates.UdnFeatureName);
                        case Exchange.ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_RETENTIONHOLD:
                            return new RetentionHoldMailboxFeatureModificationFormatter();
                        case Exchange.ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_LITIGATIONHOLD:
                            return new LitigationHoldMailboxFeatureModificationFormatter();
                        case Exchange.ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OUTLOOKAPP:
                            return new MailboxFeatureModificationFormatter(Res.ActionNameTemplates.ExchangeOutlookAppFeatureName);

                        default:
                            throw new ArgumentOutOfRangeException("featureType");
                    }
                }

                /// <summary>
                /// Adds at most two items: one for the enable state, and one summarizing all
                /// property changes.
                /// </summary>
                public void AddModificationDescriptions(DisplayData.BuildDisplayDataContext context, SDK.Exchange.AdmExchangeMailboxFeature feature, OperationItemGroupBuilder groupBuilder)
                {
                    if (feature.EnabledModificationEnabled)
                    {
                        AddEnableStateModificationDescription(context, feature, groupBuilder);
                    }

                    if (feature.ParametersModificationsEnabled)
                    {
						// Property items are first collected in a separate group so they can be
						// merged into one line below.
						var featurePropertiesGroup = context.ResultBuilder.CreateItemGroup(null);
						
						AddFeaturePropertiesModificationDescriptions(context, feature, featurePropertiesGroup);

						if (!featurePropertiesGroup.IsEmpty())
						{
							// Example: two property items a and b give the general description,
							// then " (" a, b ")" in single-line format, or ": " a, b in multi-line
							// format.
							var sb = new StringBuilder();
							sb.Append(GetFeaturePropertiesModificationGeneralDescription(context));
							sb.Append(context.SingleLineFormat ? " (" : enableParameterNameValueSeparator);

							var plainModifications = featurePropertiesGroup.GetResult();
							for (int i = 0; i < plainModifications.Items.Length; i++)
							{
								Models.DisplayData.OperationItemDto modification = plainModifications.Items[i];

								sb.Append(modification.Xml);

								if (i != plainModifications.Items.Length - 1)
								{
									sb.Append(MailboxFeatureModificationFormatter.ParametersSeparator);
								}
							}

							if (context.SingleLineFormat)
							{
								sb.Append(")");
							}

							groupBuilder.AddItem(sb.ToString());
						}
                    }
                }

                /// <summary>
                /// Enabling uses the enable template, optionally followed by " (parameters)";
                /// disabling uses the disable template. Both use the enclosed feature name.
                /// </summary>
                private void AddEnableStateModificationDescription(DisplayData.BuildDisplayDataContext context, SDK.Exchange.AdmExchangeMailboxFeature feature, OperationItemGroupBuilder groupBuilder)
                {
                    string output;

                    if (feature.Enabled)
                    {
                        output = String.Format(CultureInfo.CurrentCulture,
                            Res.ActionNameTemplates.EnableTemplate,
                            context.Formatter.EnclosePropertyName(featureName));

                        // Enable parameters are described only when present and when the subclass
                        // produces non-empty text for them.
                        object enableParams = feature.EnableParameters;

                        if (enableParams != null)
                        {
                            string enableParamsDescription = FormatEnableFeatureParameters(context, enableParams);

                            if (!string.IsNullOrEmpty(enableParamsDescription))
                            {
                                var builder = new StringBuilder();
                                builder.Append(output);
                                builder.Append(" (");
                                builder.Append(enableParamsDescription);
                                builder.Append(")");
                                output = builder.ToString();
                            }
                        }
                    }
                    else
                    {
                        output = String.Format(CultureInfo.CurrentCulture,
                            Res.ActionNameTemplates.DisableTemplate,
                            context.Formatter.EnclosePropertyName(featureName));
                    }

                    groupBuilder.AddItem(output);
                }

                /// <summary>
                /// The base returns null, so features without a subclass override show a plain
                /// enable item.
                /// </summary>
                protected virtual string FormatEnableFeatureParameters(DisplayData.BuildDisplayDataContext context, object enableFeatureParameters)
                {
                    return null;
                }

				/// <summary>
				/// Default heading for the property changes; the ACTIVESYNC subclass replaces it
				/// when the useExchange2013Syntax flag is set.
				/// </summary>
				protected virtual string GetFeaturePropertiesModificationGeneralDescription(DisplayData.BuildDisplayDataContext context)
				{
					return String.Format(
						CultureInfo.CurrentCulture,
						Res.ActionNameTemplates.ModifyFeaturePropertiesTemplate,
						context.Formatter.EnclosePropertyName(featureName));
				}

				/// <summary>
				/// Adds nothing in the base class. Subclasses call it first and then add their own
				/// items.
				/// </summary>
				protected virtual void AddFeaturePropertiesModificationDescriptions(DisplayData.BuildDisplayDataContext context, SDK.Exchange.AdmExchangeMailboxFeature feature, OperationItemGroupBuilder groupBuilder)
                {
                }

				/// <summary>
				/// Appends "name: value", with a separator before every entry but the first.
				/// Example: two calls give name1: value1, then ", " and name2: value2, each part
				/// enclosed by the formatter.
				/// </summary>
				protected static void AddEnableParameterDescription(StringBuilder parametersBuilder, string parameterName, string parameterValue, Utils.OperationNameFormatter formatter)
				{
					if (parametersBuilder.Length > 0)
					{
						parametersBuilder.Append(ParametersSeparator);
					}

					parametersBuilder.Append(formatter.EnclosePropertyName(parameterName));
					parametersBuilder.Append(enableParameterNameValueSeparator);
					parametersBuilder.Append(formatter.EnclosePropertyValue(parameterValue));
				}
            }

            /// <summary>
            /// Adds only the policy change for the feature when it is an OWA feature object.
            /// </summary>
            private class OwaMailboxFeatureModificationFormatter : MailboxFeatureModificationFormatter
            {
                public OwaMailboxFeatureModificationFormatter()
                    : base(Res.ActionNameTemplates.OwaFeatureName)
                {
                }

                protected override void AddFeaturePropertiesModificationDescriptions(DisplayData.BuildDisplayDataContext context, SDK.Exchange.AdmExchangeMailboxFeature feature, OperationItemGroupBuilder groupBuilder)
                {
					base.AddFeaturePropertiesModificationDescriptions(context, feature, groupBuilder);

                    // Features of another class add no property items.
                    var owaFeature = feature as SDK.Exchange.AdmExchangeMailboxOwaFeature;

                    if (owaFeature == null)
                    {
                        return;
                    }

                    if (owaFeature.PolicyModificationEnabled)
                    {
                        groupBuilder.AddItem(
                            FormatSetObjectNameValue(
                                Res.ActionNameTemplates.Policy,
                                owaFeature.PolicyInternal, context.Formatter));
                    }
                }
            }
            
            /// <summary>
            /// Describes policy and mobile device changes; the flag only changes the heading of the
            /// property summary.
            /// </summary>
            private class ActiveSyncFeatureModificationFormatter : MailboxFeatureModificationFormatter
            {
                private readonly bool formatForExchange2013;

                public ActiveSyncFeatureModificationFormatter(bool formatForExchange2013)
                    : base(Res.ActionNameTemplates.ActiveSyncFeatureName)
                {
                    this.formatForExchange2013 = formatForExchange2013;
                }

				/// <summary>
				/// With the flag set, the heading names mobile device details instead of the
				/// feature's own properties.
				/// </summary>
				protected override string GetFeaturePropertiesModificationGeneralDescription(DisplayData.BuildDisplayDataContext context)
				{
                    if (formatForExchange2013)
                    {
                        return String.Format(
                            CultureInfo.CurrentCulture,
                            Res.ActionNameTemplates.ModifyTemplate,
                            context.Formatter.EnclosePropertyName(Res.ActionNameTemplates.MobileDeviceDetails));
                    }

					return base.GetFeaturePropertiesModificationGeneralDescription(context);
				}

                protected override void AddFeaturePropertiesModificationDescriptions(DisplayData.BuildDisplayDataContext context, SDK.Exchange.AdmExchangeMailboxFeature feature, OperationItemGroupBuilder groupBuilder)
                {
					base.AddFeaturePropertiesModificationDescriptions(context, feature, groupBuilder);
					
					var activeSyncFeature = feature as SDK.Exchange.AdmExchangeMailboxActiveSyncFeature;

                    if (activeSyncFeature == null)
                    {
                        return;
                    }

                    if (activeSyncFeature.PolicyModificationEnabled)
                    {
                        groupBuilder.AddItem(
                            FormatSetObjectNameValue(
                                Res.ActionNameTemplates.Policy,
                                activeSyncFeature.PolicyInternal, context.Formatter));
                    }

					// Only devices that report modifications are described.
					if (activeSyncFeature.MobileDevicesInternal != null)
					{
						foreach (SDK.Exchange.AdmExchangeMobileDevice device in activeSyncFeature.MobileDevicesInternal)
						{
							if (device.HasModifications())
							{
								AddMobileDeviceModificationDescriptions(context, device, groupBuilder);
							}
						}
					}
                }

				/// <summary>
				/// Describes one device. Pending deletion replaces every other item; otherwise
				/// access and wipe changes are shown when they differ from the last committed
				/// values.
				/// </summary>
				private static void AddMobileDeviceModificationDescriptions(DisplayData.BuildDisplayDataContext context, SDK.Exchange.AdmExchangeMobileDevice device, OperationItemGroupBuilder groupBuilder)
				{
					string formattedDeviceValue = context.Formatter.EnclosePropertyValue(device.ToString());

					// A device awaiting deletion gets only the delete item, since its other
					// changes no longer matter.
					if (device.IsWaitingForDeletion)
					{
						string description = String.Format(
							CultureInfo.CurrentCulture,
							Res.ActionNameTemplates.DeleteLowercasedTemplate,
							formattedDeviceValue);

						groupBuilder.AddItem(description);

						return;
					}

					// Only the ALLOWED and BLOCKED states produce text; any other changed state
					// adds nothing.
					if (device.DeviceAccessState != device.DeviceAccessStateLastCommitted)
					{
						switch (device.DeviceAccessState)
						{
                            case Exchange.ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_ALLOWED:
								groupBuilder.AddItem(
									String.Format(
										CultureInfo.CurrentCulture,
										Res.ActionNameTemplates.AllowAccessForTemplate,
										formattedDeviceValue));
								break;

                            case Exchange.ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_BLOCKED:
								groupBuilder.AddItem(
									String.Format(
										CultureInfo.CurrentCulture,
										Res.ActionNameTemplates.BlockAccessForTemplate,
										formattedDeviceValue));
								break;
						}
					}

					// A wipe status back to OK is described as cancelling the wipe; the two
					// pending states describe account-only or full remote wipe.
					if (device.WipeStatus != device.WipeStatusLastCommitted)
					{
						switch (device.WipeStatus)
						{
                            case Exchange.ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM.ADM_MOBILE_DEVICE_WIPE_STATUS_OK:
								groupBuilder.AddItem(
									String.Format(
										CultureInfo.CurrentCulture,
										Res.ActionNameTemplates.CancelRemoteWipeTemplate,
										formattedDeviceValue));
								break;

                            case Exchange.ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM.ADM_MOBILE_DEVICE_WIPE_STATUS_ACCOUNTWIPEPENDING:
								groupBuilder.AddItem(
									String.Format(
										CultureInfo.CurrentCulture,
										Res.ActionNameTemplates.PerformAccountOnlyRemoteWipeTemplate,
										formattedDeviceValue));
								break;

                            case Exchange.ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM.ADM_MOBILE_DEVICE_WIPE_STATUS_WIPEPENDING:
								groupBuilder.AddItem(
									String.Format(
										CultureInfo.CurrentCulture,
										Res.ActionNameTemplates.PerformRemoteWipeTemplate,
										formattedDeviceValue));
								break;
						}
					}
				}
            }

            /// <summary>
            /// Describes unified messaging enable parameters and property changes.
            /// </summary>
            private class UMFeatureModificationFormatter : MailboxFeatureModificationFormatter
            {
                public UMFeatureModificationFormatter()
                    : base(Res.ActionNameTemplates.UMFeatureName)
                {
                }

                protected override string FormatEnableFeatureParameters(DisplayData.BuildDisplayDataContext context, object enableFeatureParameters)
                {
                    var enableParams = enableFeatureParameters as SDK.Exchange.AdmExchangeEnableUMMailboxParams;

                    if (enableParams == null)
                    {
                        return null;
                    }

                    StringBuilder parametersBuilder = new StringBuilder();

                    // The policy entry always comes first, so the builder is non-empty before the
                    // optional entries are added.
                    AddEnableParameterDescription(parametersBuilder,
						Res.ActionNameTemplates.Policy,
                        enableParams.PolicyInternal.ToString(SDK.Utils.ServiceContext.Instance),
						context.Formatter);

					if(!string.IsNullOrEmpty(enableParams.SipResourceIdentifier))
					{
						AddEnableParameterDescription(parametersBuilder,
							Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.SIPResourceIdentifier,
							enableParams.SipResourceIdentifier,
							context.Formatter);
					}

					if(!String.IsNullOrEmpty(enableParams.E164Address))
					{
						AddEnableParameterDescription(parametersBuilder,
							Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.E164Address,
							enableParams.E164Address,
							context.Formatter);
					}

                    string extension = enableParams.ExtensionAutoGenerationEnabled ? Res.ActionNameTemplates.AutoGenerated : enableParams.Extension;

                    AddEnableParameterDescription(parametersBuilder,
                        Res.ActionNameTemplates.UMFeatureExtension,
                        extension,
						context.Formatter);

                    string pin = String.IsNullOrEmpty(enableParams.Pin) ? Res.ActionNameTemplates.AutoGenerated : enableParams.Pin;

                    AddEnableParameterDescription(parametersBuilder,
                        Res.ActionNameTemplates.UMFeaturePin,
                        pin,
						context.Formatter);

                    // The separator is appended without a length check, which relies on the policy
                    // entry already being present.
                    if (enableParams.PinExpired)
                    {
                        parametersBuilder.Append(ParametersSeparator);
						parametersBuilder.Append(Res.ActionNameTemplates.UMFeaturePinMustBeResetAtFirstLogon);
                    }

                    return parametersBuilder.ToString();
                }

                /// <summary>
                /// Describes PIN reset, policy, operator number, extra extensions and the
                /// true/false options, each gated by its own flag.
                /// </summary>
                protected override void AddFeaturePropertiesModificationDescriptions(DisplayData.BuildDisplayDataContext context, SDK.Exchange.AdmExchangeMailboxFeature feature, OperationItemGroupBuilder groupBuilder)
                {
					base.AddFeaturePropertiesModificationDescriptions(context, feature, groupBuilder);
					
					var umFeature = feature as SDK.Exchange.AdmExchangeMailboxUnifiedMessagingFeature;

                    if (umFeature == null)
                    {
                        return;
                    }

                    // The PIN reset is described only when reset is enabled and parameters exist;
                    // a PIN marked as expired adds a second item.
                    if (umFeature.PinResetEnabled)
                    {
                        var pinReset = umFeature.PinResetParametersInternal;

                        if (pinReset != null)
                        {
                            var newPin = pinReset.GeneratePinAutomatically ? Res.ActionNameTemplates.AutoGeneratedValue : pinReset.Pin;

                            string desc = String.Format(CultureInfo.CurrentCulture,
                                Res.ActionNameTemplates.ResetToTemplate,
                                context.Formatter.EnclosePropertyName(Res.ActionNameTemplates.UMFeaturePin),
                                context.Formatter.EnclosePropertyValue(newPin));

                            groupBuilder.AddItem(desc);

                            if (pinReset.PinExpired)
                            {
                                groupBuilder.AddItem(Res.ActionNameTemplates.UMFeaturePinMustBeResetAtFirstLogon);
                            }
                        }
                    }

                    if (umFeature.PolicyModificationEnabled)
                    {
						groupBuilder.AddItem(
							FormatSetObjectNameValue(
								Res.ActionNameTemplates.Policy,
								umFeature.PolicyInternal, 
								context.Formatter));
                    }

                    if (umFeature.OperatorNumberModificationEnabled)
                    {
						groupBuilder.AddItem(
							FormatSetPropertyNameValue(
								Res.ActionNameTemplates.UMFeaturePersonalOperatorExtension,
								umFeature.OperatorNumber,
								context.Formatter));
                    }

                    if (umFeature.ExtensionsModificationEnabled)
                    {
                        // SplitAddRemoveDescriptions is not set here, so it keeps its false
                        // default and the extensions use the joined bracket form in every format.
                        var extensionsParameters = new FormatMultiValuePropertyParameters<SDK.Exchange.AdmExchangeUMProxyAddress>(
                            Res.ActionNameTemplates.AdditionalExtensions,
                            umFeature.ExtensionsInternal);

                        AddSetPropertyNameValuesDescriptions(context, extensionsParameters, groupBuilder);
                    }

                    if (umFeature.AutomaticSpeechRecognitionEnabledModificationEnabled)
                    {
						groupBuilder.AddItem(
							FormatSetPropertyNameValue(
								Res.ActionNameTemplates.EnableAutomaticSpeechRecognition,
								umFeature.AutomaticSpeechRecognitionEnabled,
								Schema.Syntax.Boolean,
								context.Formatter));
                    }

                    if (umFeature.AllowUMCallsFromNonUsersFlagModificationEnabled)
                    {
						groupBuilder.AddItem(FormatSetPropertyNameValue(
							Res.ActionNameTemplates.AllowUMCallsFromNonUsers,
							umFeature.AllowUMCallsFromNonUsersFlag,
							Schema.Syntax.Boolean,
							context.Formatter));
                    }

                    if (umFeature.FaxEnabledModificationEnabled)
                    {
						groupBuilder.AddItem(FormatSetPropertyNameValue(
							Res.ActionNameTemplates.AllowUsersToReceiveFaxes,
							umFeature.FaxEnabled,
							Schema.Syntax.Boolean,
							context.Formatter));
                    }

                    if (umFeature.AnonymousCallersCanLeaveMessagesModificationEnabled)
                    {
						groupBuilder.AddItem(FormatSetPropertyNameValue(
							Res.ActionNameTemplates.AllowDivertCallsWithoutCallerIDLeaveMessage,
							umFeature.AnonymousCallersCanLeaveMessages,
							Schema.Syntax.Boolean,
							context.Formatter));
                    }

                    if (umFeature.CallAnsweringRulesEnabledModificationEnabled)
                    {
						groupBuilder.AddItem(FormatSetPropertyNameValue(
							Res.ActionNameTemplates.AllowUsersConfigureCallAnsweringRules,
							umFeature.CallAnsweringRulesEnabled,
							Schema.Syntax.Boolean,
							context.Formatter));
                    }
                }
            }

            /// <summary>
            /// Shared formatter for POP3 and, through the IMAP subclass, IMAP features. It covers
            /// protocol defaults, retrieval format and legacy parameters.
            /// </summary>
            private class ProtocolMailboxFeatureModificationFormatter : MailboxFeatureModificationFormatter
            {
                public ProtocolMailboxFeatureModificationFormatter(string featureName)
                    : base(featureName)
                {
                }

                protected override void AddFeaturePropertiesModificationDescriptions(DisplayData.BuildDisplayDataContext context, SDK.Exchange.AdmExchangeMailboxFeature feature, OperationItemGroupBuilder groupBuilder)
                {
					base.AddFeaturePropertiesModificationDescriptions(context, feature, groupBuilder);

                    var protocolFeature = feature as SDK.Exchange.AdmExchangeMailboxProtocolFeatureBase;

                    if (protocolFeature == null)
                    {
                        return;
                    }

                    if (protocolFeature.UseProtocolDefaultModificationEnabled)
                    {
						groupBuilder.AddItem(
							FormatSetPropertyNameValue(
								Res.ActionNameTemplates.UseProtocolDefaults,
								protocolFeature.UseProtocolDefault,
								Schema.Syntax.Boolean,
								context.Formatter));
                    }

                    // The retrieval format is mapped to display text; null shows the clear wording
                    // and unknown values show not available.
                    if (protocolFeature.MessagesRetrievalMimeFormatModificationEnabled)
                    {
						var retrievalFormat = FormatMessageRetrievalFormat(protocolFeature.MessagesRetrievalMimeFormat);

						groupBuilder.AddItem(
							FormatSetPropertyNameValue(
								Res.ActionNameTemplates.MessageRetrievalFormat,
								retrievalFormat,
								context.Formatter));
                    }

                    if (protocolFeature.LegacyParametersModificationEnabled)
                    {
						var legacyParameters = protocolFeature.LegacyParametersInternal;

						AddLegacyParametersModificationDescriptions(context, legacyParameters, groupBuilder);
                    }
                }
                
                /// <summary>
                /// Legacy parameters are shown as a block of three items with no individual flags.
                /// The IMAP subclass appends its own two items after them.
                /// </summary>
                protected virtual void AddLegacyParametersModificationDescriptions(DisplayData.BuildDisplayDataContext context, SDK.Exchange.AdmExchangeMailboxProtocolFeatureLegacyParameters legacyParameters, OperationItemGroupBuilder groupBuilder)
                {
					groupBuilder.AddItem(
						FormatSetPropertyNameValue(
							Res.ActionNameTemplates.DefaultCharacterSet,
							legacyParameters.DefaultCharacterSet,
							context.Formatter));

					string messageEncoding = FormatMessageEncodingValue(legacyParameters.MessageEncoding);

					groupBuilder.AddItem(
						FormatSetPropertyNameValue(
							Res.ActionNameTemplates.MessageEncoding,
							messageEncoding,
							context.Formatter));
					
					groupBuilder.AddItem(FormatSetPropertyNameValue(
						Res.ActionNameTemplates.UseMicrosoftExchangeRichTextFormat,
						legacyParameters.UseRichTextFormat,
						Schema.Syntax.Boolean,
						context.Formatter));
                }

				/// <summary>
				/// Null gives null and therefore the clear wording; values outside the switch give
				/// not available.
				/// </summary>
				private static string FormatMessageEncodingValue(Exchange.ADM_EXCHANGE_MESSAGESENCODINGTYPE_ENUM? value)
				{
					if (!value.HasValue)
					{
						return null;
					}

					switch (value.Value)
					{
						case Exchange.ADM_EXCHANGE_MESSAGESENCODINGTYPE_ENUM.ADM_EXCHANGE_POPMESSAGEENCODINGTYPE_MIMEHTMLANDTEXT:
							return Res.ActionNameTemplates.EncodingMimePlainTextHtml;

						case Exchange.ADM_EXCHANGE_MESSAGESENCODINGTYPE_ENUM.ADM_EXCHANGE_POPMESSAGEENCODINGTYPE_MIMETEXT:
							return Res.ActionNameTemplates.EncodingMimePlainText;

						case Exchange.ADM_EXCHANGE_MESSAGESENCODINGTYPE_ENUM.ADM_EXCHANGE_POPMESSAGEENCODINGTYPE_UUENCODEBINTEXT:
							return Res.ActionNameTemplates.EncodingUUEncodeBinHex;

						case Exchange.ADM_EXCHANGE_MESSAGESENCODINGTYPE_ENUM.ADM_EXCHANGE_POPMESSAGEENCODINGTYPE_UUENCODE:
							return Res.ActionNameTemplates.EncodingUUEncode;

						case Exchange.ADM_EXCHANGE_MESSAGESENCODINGTYPE_ENUM.ADM_EXCHANGE_POPMESSAGEENCODINGTYPE_MIMEHTML:
							return Res.ActionNameTemplates.EncodingMimeHtml;

                        default:
                            return Res.Strings.NotAvailable;
					}
				}

				/// <summary>
				/// Same mapping scheme as the encoding: null for no value, not available for
				/// unknown values.
				/// </summary>
				private static string FormatMessageRetrievalFormat(Exchange.ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM? value)
				{
					if (!value.HasValue)
					{
						return null;
					}
					switch (value.Value)
					{
						case Exchange.ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_TEXT:
							return Res.ActionNameTemplates.MessageRetrievalFormatText;

						case Exchange.ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_HTML:
							return Res.ActionNameTemplates.MessageRetrievalFormatHtml;

                        case Exchange.ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_HTMLANDALTERNATIVETEXT:
							return Res.ActionNameTemplates.MessageRetrievalFormatHtmlAltText;

                        case Exchange.ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_ENRICHEDTEXT:
							return Res.ActionNameTemplates.MessageRetrievalFormatEnrichedTextOnly;

                        case Exchange.ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_ENRICHEDTEXTANDALTERNATIVETEXT:
							return Res.ActionNameTemplates.MessageRetrievalFormatEnrichedTextAltText;

						case Exchange.ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_BESTBODYFORMAT:
							return Res.ActionNameTemplates.MessageRetrievalFormatBestBodyFormat;

						case Exchange.ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_TNEF:
							return Res.ActionNameTemplates.MessageRetrievalFormatTnef;

						default:
							return Res.Strings.NotAvailable;
					}
				}
            }

            /// <summary>
            /// Adds the two IMAP-only legacy settings after the shared ones.
            /// </summary>
            private class ImapMailboxFeatureModificationFormatter : ProtocolMailboxFeatureModificationFormatter
            {
                public ImapMailboxFeatureModificationFormatter()
                    : base(Res.ActionNameTemplates.Imap4Feature)
                {
                }

                protected override void AddLegacyParametersModificationDescriptions(DisplayData.BuildDisplayDataContext context, SDK.Exchange.AdmExchangeMailboxProtocolFeatureLegacyParameters legacyParameters, OperationItemGroupBuilder groupBuilder)
                {
					base.AddLegacyParametersModificationDescriptions(context, legacyParameters, groupBuilder);
					
					var imapParameters = legacyParameters as SDK.Exchange.AdmExchangeMailboxImapFeatureLegacyParameters;

                    if (imapParameters == null)
                    {
                        return;
                    }

					// Fast retrieval is shown as a fixed enable or disable sentence instead of a
					// name-value pair.
					groupBuilder.AddItem(imapParameters.EnableFastMessageRetrieval ? 
                        Res.ActionNameTemplates.EnableFastMessageRetrieval : 
                        Res.ActionNameTemplates.DisableFastMessageRetrieval);

					groupBuilder.AddItem(FormatSetPropertyNameValue(
						Res.ActionNameTemplates.IncludePublicFolderWhenFolderListRequested,
						imapParameters.IncludePublicFoldersOnFolderListRequest,
						Schema.Syntax.Boolean,
						context.Formatter));
                }

            }

            /// <summary>
            /// Describes the archive database given on enable, and name and quota changes.
            /// </summary>
            private class ArchiveMailboxFeatureModificationFormatter : MailboxFeatureModificationFormatter
            {
                public ArchiveMailboxFeatureModificationFormatter()
                    : base(Res.ActionNameTemplates.ArchiveFeature)
                {
                }

                protected override string FormatEnableFeatureParameters(DisplayData.BuildDisplayDataContext context, object enableFeatureParameters)
                {
                    var enableParams = enableFeatureParameters as SDK.Exchange.AdmExchangeEnableArchiveMailboxParams;

                    if (enableParams == null)
                    {
                        return null;
                    }

                    StringBuilder parametersBuilder = new StringBuilder();

                    if (enableParams.DatabaseInternal != null)
                    {
                        AddEnableParameterDescription(parametersBuilder,
							Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.ArchiveDatabase,
							enableParams.DatabaseInternal.ToString(SDK.Utils.ServiceContext.Instance),
							context.Formatter);
                    }

					// Returning null instead of an empty string leaves the enable item without
					// parentheses.
					if (parametersBuilder.Length == 0)
					{
						return null;
					}

                    return parametersBuilder.ToString();
                }

                protected override void AddFeaturePropertiesModificationDescriptions(DisplayData.BuildDisplayDataContext context, SDK.Exchange.AdmExchangeMailboxFeature feature, OperationItemGroupBuilder groupBuilder)
                {
					base.AddFeaturePropertiesModificationDescriptions(context, feature, groupBuilder);
					
					var archiveFeature = feature as SDK.Exchange.AdmExchangeMailboxArchiveFeature;

                    if (archiveFeature == null)
                    {
                        return;
                    }

                    if (archiveFeature.ArchiveNameModificationEnabled)
                    {
						groupBuilder.AddItem(
							FormatSetPropertyNameValue(
								Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.ArchiveName,
								archiveFeature.ArchiveName,
								context.Formatter));
                    }

                    // Both quotas use a null syntax, so they are shown through their own ToString.
                    if (archiveFeature.ArchiveWarningQuotaModificationEnabled)
                    {
						groupBuilder.AddItem(
							FormatSetPropertyNameValue(
								Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.ArchiveWarningQuota,
								archiveFeature.ArchiveWarningQuotaInternal, 
								null,
								context.Formatter));
                    }

                    if (archiveFeature.ArchiveQuotaModificationEnabled)
                    {
						groupBuilder.AddItem(
							FormatSetPropertyNameValue(
								Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.ArchiveQuota,
								archiveFeature.ArchiveQuotaInternal, 
								null,
								context.Formatter));
                    }
                }
            }

            /// <summary>
            /// Describes retention hold start and end dates on enable and on change.
            /// </summary>
            private class RetentionHoldMailboxFeatureModificationFormatter : MailboxFeatureModificationFormatter
            {
                public RetentionHoldMailboxFeatureModificationFormatter()
                    : base(Res.ActionNameTemplates.RetentionHoldFeatureName)
                {
                }

                protected override string FormatEnableFeatureParameters(DisplayData.BuildDisplayDataContext context, object enableFeatureParameters)
                {
                    var enableParams = enableFeatureParameters as SDK.Exchange.AdmExchangeEnableRetentionHoldParams;
                    
                    if (enableParams == null)
                    {
                        return null;
                    }

                    StringBuilder parametersBuilder = new StringBuilder();

                    // Dates that are null or DateTime.MinValue are left out, and with neither
                    // present null is returned.
                    if (enableParams.StartDate != null && !Object.Equals(enableParams.StartDate, System.DateTime.MinValue))
                    {
                        Schema.Syntax startSyntax = GetValueSyntax(enableParams.StartDate);
                        string start = FormatPropertyValue(enableParams.StartDate, startSyntax);

                        AddEnableParameterDescription(parametersBuilder, Res.ActionNameTemplates.StartDate, start, context.Formatter);
                    }

                    if (enableParams.EndDate != null && !Object.Equals(enableParams.EndDate, System.DateTime.MinValue))
                    {
                        Schema.Syntax endSyntax = GetValueSyntax(enableParams.EndDate);
                        string end = FormatPropertyValue(enableParams.EndDate, endSyntax);

                        AddEnableParameterDescription(parametersBuilder, Res.ActionNameTemplates.EndDate, end, context.Formatter);
                    }

					if (parametersBuilder.Length == 0)
					{
						return null;
					}

                    return parametersBuilder.ToString();
                }

                protected override void AddFeaturePropertiesModificationDescriptions(DisplayData.BuildDisplayDataContext context, SDK.Exchange.AdmExchangeMailboxFeature feature, OperationItemGroupBuilder groupBuilder)
                {
					base.AddFeaturePropertiesModificationDescriptions(context, feature, groupBuilder);
					
					var retentionHoldFeature = feature as SDK.Exchange.AdmExchangeMailboxRetentionHoldFeature;

                    if (retentionHoldFeature == null)
                    {
                        return;
                    }

                    if (retentionHoldFeature.StartDateModificationEnabled)
                    {
                        Schema.Syntax syntax = GetValueSyntax(retentionHoldFeature.StartDate);

						groupBuilder.AddItem(
							FormatSetPropertyNameValue(
								Res.ActionNameTemplates.StartDate,
								retentionHoldFeature.StartDate, syntax,
								context.Formatter));
                    }

                    if (retentionHoldFeature.EndDateModificationEnabled)
                    {
						Schema.Syntax syntax = GetValueSyntax(retentionHoldFeature.EndDate);

						groupBuilder.AddItem(
							FormatSetPropertyNameValue(
								Res.ActionNameTemplates.EndDate,
								retentionHoldFeature.EndDate, syntax,
								context.Formatter));
                    }
                }

				/// <summary>
				/// DateTime values get Date syntax; anything else is formatted as a string.
				/// </summary>
				private static Schema.Syntax GetValueSyntax(object value)
				{
					if (value is System.DateTime)
					{
                        return Schema.Syntax.Date;
					}

                    return Schema.Syntax.String;
				}
            }

            /// <summary>
            /// Describes litigation hold duration, comment and URL on enable and on change.
            /// </summary>
            private class LitigationHoldMailboxFeatureModificationFormatter : MailboxFeatureModificationFormatter
            {
                public LitigationHoldMailboxFeatureModificationFormatter()
                    : base(Res.ActionNameTemplates.LitigationHoldFeatureName)
                {
                }

                protected override string FormatEnableFeatureParameters(DisplayData.BuildDisplayDataContext context, object enableFeatureParameters)
                {
                    var enableParams = enableFeatureParameters as SDK.Exchange.AdmExchangeEnableLitigationHoldParams;

                    if (enableParams == null)
                    {
                        return null;
                    }

                    StringBuilder parametersBuilder = new StringBuilder();

                    // A duration of zero is left out of the enable parameters; empty comment or
                    // URL are left out as well.
                    if (enableParams.DurationDays != 0)
                    {
						AddEnableParameterDescription(parametersBuilder,
							Res.ActionNameTemplates.LitigationHoldFeatureDuration,
							FormatDurationValue(enableParams.DurationDays),
							context.Formatter);
                    }

                    if (!String.IsNullOrEmpty(enableParams.Comment))
                    {
						AddEnableParameterDescription(parametersBuilder,
							Res.ActionNameTemplates.LitigationHoldFeatureComment,
							enableParams.Comment,
							context.Formatter);                        
                    }

                    if (!String.IsNullOrEmpty(enableParams.Url))
                    {
                        AddEnableParameterDescription(parametersBuilder,
							Res.ActionNameTemplates.LitigationHoldFeatureUrl,
							enableParams.Url,
							context.Formatter);  
                    }

					if (parametersBuilder.Length == 0)
					{
						return null;
					}

                    return parametersBuilder.ToString();
                }

                protected override void AddFeaturePropertiesModificationDescriptions(DisplayData.BuildDisplayDataContext context, SDK.Exchange.AdmExchangeMailboxFeature feature, OperationItemGroupBuilder groupBuilder)
                {
					base.AddFeaturePropertiesModificationDescriptions(context, feature, groupBuilder);

                    var litigationHoldFeature = feature as SDK.Exchange.AdmExchangeMailboxLitigationHoldFeature;

                    if (litigationHoldFeature == null)
                    {
                        return;
                    }

                    if (litigationHoldFeature.DurationDaysModificationEnabled)
                    {
						groupBuilder.AddItem(
							FormatSetPropertyNameValue(
								Res.ActionNameTemplates.LitigationHoldFeatureDuration,
								FormatDurationValue(litigationHoldFeature.DurationDays), 
								context.Formatter));
                    }

                    if (litigationHoldFeature.UrlModificationEnabled)
                    {
						groupBuilder.AddItem(
							FormatSetPropertyNameValue(
								Res.ActionNameTemplates.LitigationHoldFeatureUrl,
								litigationHoldFeature.Url, 
								context.Formatter));
                    }

                    if (litigationHoldFeature.CommentModificationEnabled)
                    {
						groupBuilder.AddItem(
							FormatSetPropertyNameValue(
								Res.ActionNameTemplates.LitigationHoldFeatureComment,
								litigationHoldFeature.Comment, 
								context.Formatter));
                    }
                }

				/// <summary>
				/// 0 becomes an empty string, which shows the clear wording; 1 uses the OneDay
				/// text; e.g. 30 fills DaysTemplate with 30.
				/// </summary>
				private static string FormatDurationValue(int value)
				{
					if (value == 0)
					{
						return string.Empty;
					}

					if (value == 1)
					{
                        return Res.ActionNameTemplates.OneDay;
                    }

					return String.Format(CultureInfo.CurrentCulture, Res.ActionNameTemplates.DaysTemplate, value);
                }
            }
		}

		/// <summary>
		/// Builder for mail-enabled groups: appends join and depart restrictions, delivery report
		/// options and the expansion server to the general group.
		/// </summary>
		private class SetGroupMailParametersDescriptionBuilder : SetMailParametersDescriptionBuilder
		{
			public SetGroupMailParametersDescriptionBuilder(DisplayData.BuildDisplayDataContext context)
				: base(context)
			{
			}

			protected override OperationItemGroupBuilder BuildGeneralParametersGroup(SDK.Exchange.AdmExchangeMailParameters mailParameters)
			{
				OperationItemGroupBuilder mainGroupBuilder = base.BuildGeneralParametersGroup(mailParameters);
                // Parameters of another class keep the base general group unchanged.
                var mailGroupParameters = mailParameters as SDK.Exchange.AdmExchangeMailGroupParameters;

                if (mailGroupParameters == null)
				{
					return mainGroupBuilder;
				}

                if (mailGroupParameters.MemberJoinRestrictionModificationEnabled)
				{
					mainGroupBuilder.AddItem(
						FormatSetMemberJoinRestrictionValue(mailGroupParameters.MemberJoinRestriction));
				}

                if (mailGroupParameters.MemberDepartRestrictionModificationEnabled)
				{
					mainGroupBuilder.AddItem(
						FormatSetMemberDepartRestriction(mailGroupParameters.MemberDepartRestriction));
				}

                if (mailGroupParameters.ReportToManagerModificationEnabled)
				{
					mainGroupBuilder.AddItem(
						FormatSetPropertyNameValue(
							Res.ActionNameTemplates.SendDeliveryReportsGroupManager,
                            mailGroupParameters.ReportToManager,
							Schema.Syntax.Boolean,
							this.Context.Formatter));
				}

                if (mailGroupParameters.ReportToOriginatorModificationEnabled)
				{
					mainGroupBuilder.AddItem(
						FormatSetPropertyNameValue(
							Res.ActionNameTemplates.SendDeliveryReportsMessageOriginator,
                            mailGroupParameters.ReportToOriginator,
							Schema.Syntax.Boolean,
							this.Context.Formatter));
				}

                if (mailGroupParameters.SendOofMessageToOriginatorModificationEnabled)
				{
					mainGroupBuilder.AddItem(
						FormatSetPropertyNameValue(
							Res.ActionNameTemplates.SendOofMessageOriginator,
                            mailGroupParameters.SendOofMessageToOriginator,
							Schema.Syntax.Boolean,
							this.Context.Formatter));
				}

                if (mailGroupParameters.ExpansionServerModificationEnabled)
                {
					mainGroupBuilder.AddItem(FormatSetObjectNameValue(
						Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.ExpansionServer,
                        mailGroupParameters.ExpansionServerInternal,
						this.Context.Formatter));
                }

				return mainGroupBuilder;
			}

			/// <summary>
			/// A missing value is shown as Closed; values outside the three cases show not
			/// available.
			/// </summary>
			private Models.DisplayData.OperationItemDto FormatSetMemberJoinRestrictionValue(Exchange.ADM_EXCHANGE_MEMBERJOINTYPE_ENUM? value)
			{
				string joinRestrictionValue;

				if (value.HasValue)
				{
					switch (value.Value)
					{
						case Exchange.ADM_EXCHANGE_MEMBERJOINTYPE_ENUM.ADM_EXCHANGE_MEMBERJOINTYPE_CLOSED:
							joinRestrictionValue = Res.ActionNameTemplates.Closed;
							break;

						case Exchange.ADM_EXCHANGE_MEMBERJOINTYPE_ENUM.ADM_EXCHANGE_MEMBERJOINTYPE_OPEN:
							joinRestrictionValue = Res.ActionNameTemplates.Open;
							break;

						case Exchange.ADM_EXCHANGE_MEMBERJOINTYPE_ENUM.ADM_EXCHANGE_MEMBERJOINTYPE_APPROVALREQUIRED:
							joinRestrictionValue = Res.ActionNameTemplates.OwnerApproval;
							break;

						default:
							joinRestrictionValue = Res.Strings.NotAvailable;
							break;
					}
				}
				else
				{
					joinRestrictionValue = Res.ActionNameTemplates.Closed;
				}

				return FormatSetPropertyNameValue(Res.ActionNameTemplates.JoinGroupRestriction, joinRestrictionValue, this.Context.Formatter);
			}

			/// <summary>
			/// Same scheme as the join restriction, with only the closed and open cases.
			/// </summary>
			private Models.DisplayData.OperationItemDto FormatSetMemberDepartRestriction(Exchange.ADM_EXCHANGE_MEMBERDEPARTTYPE_ENUM? value)
			{
				string departRestrictionValue;

				if (value.HasValue)
				{
					switch (value.Value)
					{
						case Exchange.ADM_EXCHANGE_MEMBERDEPARTTYPE_ENUM.ADM_EXCHANGE_MEMBERDEPARTTYPE_CLOSED:
							departRestrictionValue = Res.ActionNameTemplates.Closed;
							break;

						case Exchange.ADM_EXCHANGE_MEMBERDEPARTTYPE_ENUM.ADM_EXCHANGE_MEMBERDEPARTTYPE_OPEN:
							departRestrictionValue = Res.ActionNameTemplates.Open;
							break;

						default:
							departRestrictionValue = Res.Strings.NotAvailable;
							break;
					}
				}
				else
				{
					departRestrictionValue = Res.ActionNameTemplates.Closed;
				}

				return FormatSetPropertyNameValue(Res.ActionNameTemplates.DepartGroupRestriction, departRestrictionValue, this.Context.Formatter);
			}
		}

		/// <summary>
		/// Builder for mail-enabled contacts: adds the MAPI rich text option to the general group
		/// and the external address to the e-mail addresses group.
		/// </summary>
		private class SetContactMailParametersDescriptionBuilder : SetMailParametersDescriptionBuilder
		{ 
			public SetContactMailParametersDescriptionBuilder(DisplayData.BuildDisplayDataContext context)
				: base(context)
			{
			}

			protected override OperationItemGroupBuilder BuildGeneralParametersGroup(SDK.Exchange.AdmExchangeMailParameters mailParameters)
			{
				OperationItemGroupBuilder mainGroupBuilder = base.BuildGeneralParametersGroup(mailParameters);
                var mailContactParameters = mailParameters as SDK.Exchange.AdmExchangeMailContactParameters;

                if (mailContactParameters == null)
				{
					return mainGroupBuilder;
				}

                if (mailContactParameters.UseMapiRichTextFormatModificationEnabled)
				{
					string value;
                    // Values outside the three known options show not available.
                    switch (mailContactParameters.UseMapiRichTextFormat)
					{
						case Exchange.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_NEVER:
							value = Res.ActionNameTemplates.Never; 
							break;
						case Exchange.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ALWAYS:
							value = Res.ActionNameTemplates.Always;
							break;
						case Exchange.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_USEDEFAULTSETTINGS:
							value = Res.ActionNameTemplates.UseDefaultSettings;
							break;
						default:
							value = Res.Strings.NotAvailable;
							break;
					}

					mainGroupBuilder.AddItem(
						FormatSetPropertyNameValue(
							Res.ActionNameTemplates.UseMapiRichTextFormat,
							value, 
							this.Context.Formatter));
				}

				return mainGroupBuilder;
			}

			protected override OperationItemGroupBuilder BuildEmailAddressesGroup(SDK.Exchange.AdmExchangeMailParameters mailParameters)
			{
				OperationItemGroupBuilder groupBuilder = base.BuildEmailAddressesGroup(mailParameters);
                var mailContactParameters = mailParameters as SDK.Exchange.AdmExchangeMailContactParameters;

                if (mailContactParameters == null)
				{
					return groupBuilder;
				}
				
                // A null external address is passed as null and so shows the clear wording.
                if (mailContactParameters.ExternalEmailAddressModificationEnabled)
				{
                    string externalEmailAddressValue = null;
                    if (mailContactParameters.ExternalEmailAddressInternal != null)
                    {
                        externalEmailAddressValue = mailContactParameters.ExternalEmailAddressInternal.ToString();
                    }
					groupBuilder.AddItem(
						FormatSetPropertyNameValue(
							Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.ExternalEmailAddress,
                            externalEmailAddressValue,
							this.Context.Formatter));
				}

				return groupBuilder;
			}
		}

		/// <summary>
		/// Builder for resource mailboxes: adds capacity and address book policy to the general
		/// group, mailbox rights to delegation, and three booking and calendar groups after the
		/// common ones.
		/// </summary>
		private class SetResourceMailboxParametersDescriptionBuilder : SetMailParametersDescriptionBuilder
		{
			public SetResourceMailboxParametersDescriptionBuilder(DisplayData.BuildDisplayDataContext context)
				: base(context)
			{
			}

			public override void BuildDescription(SDK.Exchange.AdmExchangeMailParameters mailParameters)
			{
				base.BuildDescription(mailParameters);
                // No null check follows this cast here or in BuildGeneralParametersGroup, so the
                // parameters must be resource mailbox parameters for these calls to succeed.
                var resourceMailboxParameters = mailParameters as SDK.Exchange.AdmExchangeResourceMailboxParameters;

				var bookingDelegatesGroup = BuildBookingDelegatesGroup(resourceMailboxParameters);

                AddGroup(bookingDelegatesGroup);

				var bookingPoliciesGroup = BuildBookingPoliciesGroup(resourceMailboxParameters);

                AddGroup(bookingPoliciesGroup);

				var calendarSettingsGroup = BuildCalendarSettingsGroup(resourceMailboxParameters);

                AddGroup(calendarSettingsGroup);
			}

			protected override OperationItemGroupBuilder BuildGeneralParametersGroup(SDK.Exchange.AdmExchangeMailParameters mailParameters)
			{
                var resourceMailboxParameters = mailParameters as SDK.Exchange.AdmExchangeResourceMailboxParameters;

                OperationItemGroupBuilder groupBuilder = base.BuildGeneralParametersGroup(mailParameters);

                if (resourceMailboxParameters.ResourceCapacityModificationEnabled)
                {
                    // Capacity is inserted at index 0 so it appears before the alias and other
                    // common general items.
                    groupBuilder.InsertItem(
                        0,
						FormatSetPropertyNameValue(
							Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.Capacity,
                            resourceMailboxParameters.ResourceCapacityInternal,
							Schema.Syntax.Int32,
							this.Context.Formatter));
                }

                if (resourceMailboxParameters.AddressBookPolicyModificationEnabled)
                {
                    groupBuilder.AddItem(
                        FormatSetObjectNameValue(
                            Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.AddressBookPolicy,
                            resourceMailboxParameters.AddressBookPolicyInternal,
                            this.Context.Formatter));
                }

                return groupBuilder;
			}

			/// <summary>
			/// Mailbox rights are appended after the common delegation items, as in the mailbox
			/// builder.
			/// </summary>
			protected override OperationItemGroupBuilder BuildDelegationGroup(SDK.Exchange.AdmExchangeMailParameters mailParameters)
			{
				OperationItemGroupBuilder groupBuilder = base.BuildDelegationGroup(mailParameters);
                var resourceMailboxParameters = mailParameters as SDK.Exchange.AdmExchangeResourceMailboxParameters;

                if (resourceMailboxParameters == null)
				{
					return groupBuilder;
				}

				if (resourceMailboxParameters.MailboxRightsModificationEnabled)
				{
					MailboxRightsFormatter formatter = new MailboxRightsFormatter(this.Context);

					formatter.AddModificationDescriptions(resourceMailboxParameters.MailboxRightsInternal, groupBuilder);
				}

				return groupBuilder;
			}

            /// <summary>
            /// Describes delegates, forwarding to delegates, and which requesters may book in and
            /// out of policy. All requesters are then reported together as related objects.
            /// </summary>
            private Models.DisplayData.OperationItemGroupDto BuildBookingDelegatesGroup(SDK.Exchange.AdmExchangeResourceMailboxParameters parameters)
			{
                var groupBuilder = this.Context.ResultBuilder.CreateItemGroup(Res.ActionNameTemplates.BookingDelegates);
                // Collects requesters from the specific-requester branches here and in the
                // custom-mode helper, so they are reported once by the AddRelatedObjects call at
                // the end.
                List<SDK.AdmObjectReference> requesterList = new List<SDK.AdmObjectReference>();
                
                if (parameters.ResourceDelegatesModificationEnabled)
                {
                    var resourceDelegates = new FormatMultiValuePropertyParameters<SDK.AdmObjectReference>(
                        Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.Delegates,
                        parameters.ResourceDelegatesInternal)
                    {
                        SplitAddRemoveDescriptions = !this.Context.SingleLineFormat
                    };

                    AddSetPropertyNameValuesDescriptions(this.Context, resourceDelegates, groupBuilder);

                    AddRelatedObjects(parameters.ResourceDelegatesInternal, Models.DisplayData.RelatedObjectType.Delegate);
                }
				
                if (parameters.ForwardRequestsToDelegatesModificationEnabled)
                {
					groupBuilder.AddItem(
						FormatSetPropertyNameValue(
							Res.ActionNameTemplates.ForwardMeetingRequestsToDelegates,
							parameters.ForwardRequestsToDelegates,
							Schema.Syntax.Boolean,
							this.Context.Formatter));
                }
                
                // The in-policy processing mode is described only when its modification is
                // enabled; the all-accept and all-request modes also need the mode's own flag.
                if (parameters.InPolicyRequestsProcessingModificationEnabled)
                {
                    switch (parameters.InPolicyRequestsProcessingMode)
                    {
						case Exchange.ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM.ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ALLACCEPT:
							if (parameters.InPolicyRequestsProcessingModeModificationEnabled)
							{
								groupBuilder.AddItem(
									FormatSetPropertyNameValue(
										Res.ActionNameTemplates.BookingRequestsProcessingOptions,
										Res.ActionNameTemplates.AutoAcceptOrDeclineAllRequests,
										this.Context.Formatter));
							}
							break;

						case Exchange.ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM.ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ALLREQUEST:
							if (parameters.InPolicyRequestsProcessingModeModificationEnabled)
							{
								groupBuilder.AddItem(
									FormatSetPropertyNameValue(
										Res.ActionNameTemplates.BookingRequestsProcessingOptions,
										Res.ActionNameTemplates.DelegatesAcceptDeclineAllRequests,
										this.Context.Formatter));
							}
							break;

						// The custom mode is described by the helper below, which may add
						// requesters to requesterList.
						case Exchange.ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM.ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_CUSTOM:
							BuildInPolicyRequestsOptionsCustomModeDescription(parameters, groupBuilder, requesterList);
							break;
                    }
                }

                // Out-of-policy requesters are described whether or not in-policy processing was,
                // each case gated by its own flag.
                switch (parameters.OutPolicyRequestFromMode)
                {
					case Exchange.ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_NONE:
						if (parameters.OutPolicyRequestFromModeModificationEnabled)
						{
							groupBuilder.AddItem(
								FormatSetPropertyNameValue(
									Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.AllowOutOfPolicyRequestsFrom,
									Res.ActionNameTemplates.Nobody,
									this.Context.Formatter));
						}
						break;

					case Exchange.ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_ALL:
						if (parameters.OutPolicyRequestFromModeModificationEnabled)
						{
							groupBuilder.AddItem(
								FormatSetPropertyNameValue(
									Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.AllowOutOfPolicyRequestsFrom,
									Res.ActionNameTemplates.Everyone,
									this.Context.Formatter));
						}
						break;

					case Exchange.ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_SPECIFIC:
                        if (parameters.OutPolicyRequestFromModificationEnabled)
                        {
							var requesters = new FormatMultiValuePropertyParameters<SDK.AdmObjectReference>(
                                Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.AllowOutOfPolicyRequestsFrom,
                                parameters.OutPolicyRequestFromInternal)
							{
								SplitAddRemoveDescriptions = !this.Context.SingleLineFormat
							};

							AddSetPropertyNameValuesDescriptions(this.Context, requesters, groupBuilder);

                            if (this.Context.RelatedObjectShouldBeAdded && parameters.OutPolicyRequestFromInternal != null)
                            {
                                requesterList.AddRange(parameters.OutPolicyRequestFromInternal.ToItems());
                            }
                        }
						break;
                }

                // The IList overload skips well-known principals and duplicates, so a requester
                // listed in two places is reported once.
                AddRelatedObjects(requesterList, Models.DisplayData.RelatedObjectType.Requester);

                return groupBuilder.GetResult();
			}

            /// <summary>
            /// Describes the custom in-policy mode: first who is auto-approved, then who may
            /// request.
            /// </summary>
            private void BuildInPolicyRequestsOptionsCustomModeDescription(SDK.Exchange.AdmExchangeResourceMailboxParameters parameters, OperationItemGroupBuilder groupBuilder, List<SDK.AdmObjectReference> requesterList)
            {
                switch (parameters.InPolicyBookFromMode)
                {
					case Exchange.ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_NONE:
						if (parameters.InPolicyBookFromModeModificationEnabled)
						{
							groupBuilder.AddItem(
								FormatSetPropertyNameValue(
									Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.AutoApproveInPolicyRequestsFrom,
									Res.ActionNameTemplates.Nobody,
									this.Context.Formatter));
						}
						break;

					case Exchange.ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_ALL:
						if (parameters.InPolicyBookFromModeModificationEnabled)
						{
							groupBuilder.AddItem(
								FormatSetPropertyNameValue(
									Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.AutoApproveInPolicyRequestsFrom,
									Res.ActionNameTemplates.Everyone,
									this.Context.Formatter));
						}
						break;

					case Exchange.ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_SPECIFIC:
                        if (parameters.InPolicyBookFromModificationEnabled)
                        {
							var requesters = new FormatMultiValuePropertyParameters<SDK.AdmObjectReference>(
								Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.AutoApproveInPolicyRequestsFrom,
                                parameters.InPolicyBookFromInternal)
							{
								SplitAddRemoveDescriptions = !this.Context.SingleLineFormat
							};

							AddSetPropertyNameValuesDescriptions(this.Context, requesters, groupBuilder);

                            if (this.Context.RelatedObjectShouldBeAdded && parameters.InPolicyBookFromInternal != null)
                            {
                                requesterList.AddRange(parameters.InPolicyBookFromInternal.ToItems());
                            }
                        }
						break;

					// A book-from mode outside the three known values returns here, so the
					// request-from section is skipped too.
					default:
						return;
                }

                switch (parameters.InPolicyRequestFromMode)
                {
					case Exchange.ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_NONE:
						if (parameters.InPolicyRequestFromModeModificationEnabled)
						{
							groupBuilder.AddItem(
								FormatSetPropertyNameValue(
									Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.AllowInPolicyRequestsFrom,
									Res.ActionNameTemplates.Nobody,
									this.Context.Formatter));
						}
						break;

					case Exchange.ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_ALL:
						if (parameters.InPolicyRequestFromModeModificationEnabled)
						{
							groupBuilder.AddItem(
								FormatSetPropertyNameValue(
									Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.AllowInPolicyRequestsFrom,
									Res.ActionNameTemplates.Everyone,
									this.Context.Formatter));
						}
						break;

					case Exchange.ADM_EXCHANGE_SELECTITEMSMODE_ENUM.ADM_EXCHANGE_SELECTITEMSMODE_SPECIFIC:
						if (parameters.InPolicyRequestFromModificationEnabled)
						{
							var requesters = new FormatMultiValuePropertyParameters<SDK.AdmObjectReference>(
								Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.AllowInPolicyRequestsFrom,
                                parameters.InPolicyRequestFromInternal)
							{
								SplitAddRemoveDescriptions = !this.Context.SingleLineFormat
							};

							AddSetPropertyNameValuesDescriptions(this.Context, requesters, groupBuilder);

                            if (this.Context.RelatedObjectShouldBeAdded && parameters.InPolicyRequestFromInternal != null)
                            {
                                requesterList.AddRange(parameters.InPolicyRequestFromInternal.ToItems());
                            }
						}
						break;
                }
            }

            /// <summary>
            /// Describes booking policy options, each gated by its own flag.
            /// </summary>
            private Models.DisplayData.OperationItemGroupDto BuildBookingPoliciesGroup(SDK.Exchange.AdmExchangeResourceMailboxParameters parameters)
			{
				var groupBuilder = this.Context.ResultBuilder.CreateItemGroup(Res.ActionNameTemplates.BookingPolicies);

				if (parameters.AllowConflictsModificationEnabled)
				{
					groupBuilder.AddItem(
						FormatSetPropertyNameValue(
							Res.ActionNameTemplates.AllowConflictMeetingRequests,
							parameters.AllowConflicts,
							Schema.Syntax.Boolean,
							this.Context.Formatter));
				}

				if (parameters.AllowRecurringMeetingsModificationEnabled)
				{
					groupBuilder.AddItem(
						FormatSetPropertyNameValue(
							Res.ActionNameTemplates.AllowRepeatingMeetings,
							parameters.AllowRecurringMeetings,
							Schema.Syntax.Boolean,
							this.Context.Formatter));
				}

				if (parameters.ScheduleOnlyDuringWorkHoursModificationEnabled)
				{
					groupBuilder.AddItem(
						FormatSetPropertyNameValue(
							Res.ActionNameTemplates.AllowSchedulingWorkingHoursOnly,
							parameters.ScheduleOnlyDuringWorkHours,
							Schema.Syntax.Boolean,
							this.Context.Formatter));
				}

				if (parameters.EnforceSchedulingHorizonModificationEnabled)
				{
					groupBuilder.AddItem(
						FormatSetPropertyNameValue(
							Res.ActionNameTemplates.EnforceSchedulingHorizon,
							parameters.EnforceSchedulingHorizon,
							Schema.Syntax.Boolean,
							this.Context.Formatter));
				}

				if (parameters.BookingWindowInDaysModificationEnabled)
				{
					string days;

					// 0 gives null and so the clear wording; 1 uses OneDay; any other value fills
					// DaysTemplate.
					if (parameters.BookingWindowInDays == 0)
					{
						days = null;
					}
					else if (parameters.BookingWindowInDays == 1)
					{
						days = Res.ActionNameTemplates.OneDay;
					}
					else
					{
						days = String.Format(CultureInfo.CurrentCulture, Res.ActionNameTemplates.DaysTemplate, parameters.BookingWindowInDays);
					}

					groupBuilder.AddItem(FormatSetPropertyNameValue(Res.ActionNameTemplates.MaxBookingLeadTime, days, this.Context.Formatter));
				}

				if (parameters.MaximumDurationInMinutesModificationEnabled)
				{
					string durationDescription;

					// 0 gives null, under 60 is shown in minutes, exactly 60 uses OneHour, whole
					// hours fill HoursTemplate (e.g. 120 gives 2), and the rest is shown in hours
					// with one decimal.
					if (parameters.MaximumDurationInMinutes == 0)
					{
						durationDescription = null;
					}
					else if (parameters.MaximumDurationInMinutes < 60)
					{
						durationDescription = String.Format(
							CultureInfo.CurrentCulture,
							Res.ActionNameTemplates.MinutesTemplate,
							parameters.MaximumDurationInMinutes);
					}
					else if (parameters.MaximumDurationInMinutes == 60)
					{
						durationDescription = Res.ActionNameTemplates.OneHour;
					}
					else if ((parameters.MaximumDurationInMinutes % 60) == 0)
					{
						durationDescription = String.Format(CultureInfo.CurrentCulture, Res.ActionNameTemplates.HoursTemplate, parameters.MaximumDurationInMinutes / 60);
					}
					else
					{
						int mins = parameters.MaximumDurationInMinutes;
						// Example: 90 minutes give 1.5 and 100 give 1.7, rounded to one decimal
						// and written with the current culture's decimal separator.
						float minsD = mins / 60.0F;
						durationDescription = String.Format(
							CultureInfo.CurrentCulture,
							Res.ActionNameTemplates.HoursTemplate,
							minsD.ToString("F1", CultureInfo.CurrentCulture));
					}

					groupBuilder.AddItem(FormatSetPropertyNameValue(Res.ActionNameTemplates.MaxDuration, durationDescription, this.Context.Formatter));
				}

				if (parameters.MeetingOrganizerReplyModificationEnabled)
				{
					groupBuilder.AddItem(
						FormatSetPropertyNameValue(
							Daldalio.Adaxes.Adsi.Resources.ExchangeParameterNames.MeetingOrganizerReply,
							parameters.MeetingOrganizerReply,
							this.Context.Formatter));
				}

				if (parameters.SendOrganizerInfoOnRequestDeclinedModificationEnabled)
				{
					groupBuilder.AddItem(
						FormatSetPropertyNameValue(
							Res.ActionNameTemplates.SendOrganizerInfoOnRequestDeclined,
							parameters.SendOrganizerInfoOnRequestDeclined,
							Schema.Syntax.Boolean,
							this.Context.Formatter));
				}

				return groupBuilder.GetResult();
			}

            /// <summary>
            /// Describes the resource calendar processing options, each gated by its own flag.
            /// </summary>
            private Models.DisplayData.OperationItemGroupDto BuildCalendarSettingsGroup(SDK.Exchange.AdmExchangeResourceMailboxParameters parameters)
			{
				var groupBuilder = this.Context.ResultBuilder.CreateItemGroup(Res.ActionNameTemplates.CalendarSettings);

				if (parameters.DeleteAttachmentsModificationEnabled)
				{
					groupBuilder.AddItem(
						FormatSetPropertyNameValue(
							Res.ActionNameTemplates.DeleteAttachments,
							parameters.DeleteAttachments,
							Schema.Syntax.Boolean,
							this.Context.Formatter));
				}

				if (parameters.DeleteCommentsModificationEnabled)
				{
					groupBuilder.AddItem(
						FormatSetPropertyNameValue(
							Res.ActionNameTemplates.DeleteComments,
							parameters.DeleteComments,
							Schema.Syntax.Boolean,
							this.Context.Formatter));
				}

				if (parameters.DeleteSubjectModificationEnabled)
				{
					groupBuilder.AddItem(
						FormatSetPropertyNameValue(
							Res.ActionNameTemplates.DeleteSubject,
							parameters.DeleteSubject,
							Schema.Syntax.Boolean,
							this.Context.Formatter));
				}

				if (parameters.DeleteNonCalendarItemsModificationEnabled)
				{
					groupBuilder.AddItem(
						FormatSetPropertyNameValue(
							Res.ActionNameTemplates.DeleteNonCalendarItems,
							parameters.DeleteNonCalendarItems,
							Schema.Syntax.Boolean,
							this.Context.Formatter));
				}

				if (parameters.AddOrganizerToSubjectModificationEnabled)
				{
					groupBuilder.AddItem(
						FormatSetPropertyNameValue(
							Res.ActionNameTemplates.AddOrganizerNameToSubject,
							parameters.AddOrganizerToSubject,
							Schema.Syntax.Boolean,
							this.Context.Formatter));
				}

				if (parameters.RemovePrivatePropertyModificationEnabled)
				{
					groupBuilder.AddItem(
						FormatSetPropertyNameValue(
							Res.ActionNameTemplates.RemovePrivateFlagAcceptedMeetings,
							parameters.RemovePrivateProperty,
							Schema.Syntax.Boolean,
							this.Context.Formatter));
				}

				if (parameters.TentativePendingApprovalModificationEnabled)
				{
					groupBuilder.AddItem(
						FormatSetPropertyNameValue(
							Res.ActionNameTemplates.MarkPendingRequestsAsTentative,
							parameters.TentativePendingApproval,
							Schema.Syntax.Boolean,
							this.Context.Formatter));
				}

				return groupBuilder.GetResult();
			}
		}

		/// <summary>
		/// Carries what AddSetPropertyNameValuesDescriptions needs for one multi-valued property:
		/// its name, the modification collection, the templates, the empty-values text and the
		/// custom value formatters.
		/// </summary>
		private class FormatMultiValuePropertyParameters<T>
			where T : ICloneable
		{
			private readonly string propertyDisplayName;
			private readonly SDK.Exchange.MultiValuedParameterModificationCollection<T> values;

			/// <summary>
			/// Null by default, which makes an empty override show the clear wording instead of a
			/// set value.
			/// </summary>
			private string emptyValuesDescription;
			private readonly string overrideValuesTemplate;
			private string addValuesTemplate;
			private string removeValuesTemplate;
			/// <summary>
			/// False by default, so callers that do not set it get the joined bracket form.
			/// </summary>
			private bool splitAddRemoveDescriptions;

			private IValueFormatter addValueCustomFormatter;
			private IValueFormatter removeValueCustomFormatter;

			/// <summary>
			/// The override template is fixed at construction; the add and remove templates start
			/// with the multi-valued defaults and can be replaced, as the delegation group does.
			/// </summary>
			public FormatMultiValuePropertyParameters(string propertyDisplayName, SDK.Exchange.MultiValuedParameterModificationCollection<T> values)
			{
				this.propertyDisplayName = propertyDisplayName;
				this.values = values;
				this.overrideValuesTemplate = Res.ActionNameTemplates.SetPropertyPresentSpecific;
				this.addValuesTemplate = Res.ActionNameTemplates.AddMultiValuedTemplate;
				this.removeValuesTemplate = Res.ActionNameTemplates.RemoveMultiValuedTemplate;
			}

			public string PropertyDisplayName
			{
				get { return this.propertyDisplayName; }
			}

			public SDK.Exchange.MultiValuedParameterModificationCollection<T> Values
			{
				get { return this.values; }
			}

			public string EmptyValuesDescription
			{
				get { return this.emptyValuesDescription; }
				set { this.emptyValuesDescription = value; }
			}

			public string OverrideValuesTemplate
			{
				get { return this.overrideValuesTemplate; }
			}

			public string AddValuesTemplate
			{
				get { return this.addValuesTemplate; }
				set { this.addValuesTemplate = value; }
			}

			public string RemoveValuesTemplate
			{
				get { return this.removeValuesTemplate; }
				set { this.removeValuesTemplate = value; }
			}

			public bool SplitAddRemoveDescriptions
			{
				get { return this.splitAddRemoveDescriptions; }
				set { this.splitAddRemoveDescriptions = value; }
			}

			public IValueFormatter AddValueCustomFormatter
			{
				get { return addValueCustomFormatter; }
				set { addValueCustomFormatter = value; }
			}

			public IValueFormatter RemoveValueCustomFormatter
			{
				get { return removeValueCustomFormatter; }
				set { removeValueCustomFormatter = value; }
			}
		}

		/// <summary>
		/// Converts one multi-valued item to display text. When set on the parameters object, it
		/// replaces the default per-item formatting.
		/// </summary>
		private interface IValueFormatter
		{
			string ConvertToString(object value);
		}

		private abstract class ValueFormatter : IValueFormatter
		{
			public abstract string ConvertToString(object value);
		}

		/// <summary>
		/// Formats a calendar permission as its trustee, optionally inside a template that names
		/// the access level.
		/// </summary>
		private class CalendarPermissionValueFormatter : ValueFormatter
		{
			private readonly bool includePermission;

			public CalendarPermissionValueFormatter(bool includePermission)
			{
				this.includePermission = includePermission;
			}

			public override string ConvertToString(object value)
			{
				// The direct cast throws InvalidCastException for anything that is not a calendar
				// permission.
				var permission = (SDK.Exchange.AdmExchangeCalendarPermission)value;
				string trusteeDescription = FormatTrustee(permission.TrusteeInternal);

				// Removals use this short form, showing only the trustee.
				if (!this.includePermission)
				{
					return trusteeDescription;
				}

				string permissionDescriptionTemplate;

				switch (permission.AccessRight)
				{
					case Exchange.ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_NONE:
						permissionDescriptionTemplate = Res.ActionNameTemplates.CalendarPermissionNoneTemplate;
						break;
					case Exchange.ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_AVAILABILITYONLY:
						permissionDescriptionTemplate = Res.ActionNameTemplates.CalendarPermissionReviewerAvailabilityOnlyTemplate;
						break;
					case Exchange.ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_LIMITEDDETAILS:
						permissionDescriptionTemplate = Res.ActionNameTemplates.CalendarPermissionReviewerLimitedDetailsTemplate;
						break;
					case Exchange.ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_REVIEWER:
						permissionDescriptionTemplate = Res.ActionNameTemplates.CalendarPermissionReviewerTemplate;
						break;
					case Exchange.ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_EDITOR:
						permissionDescriptionTemplate = Res.ActionNameTemplates.CalendarPermissionEditorTemplate;
						break;
					case Exchange.ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_DELEGATE:
						permissionDescriptionTemplate = Res.ActionNameTemplates.CalendarPermissionDelegateTemplate;
						break;
					case Exchange.ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_DELEGATEANDPRIVATEEVENTS:
						permissionDescriptionTemplate = Res.ActionNameTemplates.CalendarPermissionDelegatePrivateEventsTemplate;
						break;
					case Exchange.ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_CUSTOM:
						permissionDescriptionTemplate = Res.ActionNameTemplates.CalendarPermissionCustomTemplate;
						break;
					// Any access right outside the listed values falls back to the custom
					// template, just as the explicit custom case does.
					default:
						permissionDescriptionTemplate = Res.ActionNameTemplates.CalendarPermissionCustomTemplate;
						break;
				}

				return String.Format(CultureInfo.CurrentCulture, 
					permissionDescriptionTemplate,
					trusteeDescription);
			}

			/// <summary>
			/// A null trustee shows not available instead of throwing.
			/// </summary>
			private static string FormatTrustee(SDK.AdmObjectReference trustee)
			{
				if (trustee == null)
				{
					return Res.Strings.NotAvailable;
				}

				return trustee.ToString(SDK.Utils.ServiceContext.Instance);
			}
		}
	}
}
