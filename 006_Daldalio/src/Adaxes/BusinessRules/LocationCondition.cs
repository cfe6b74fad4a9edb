using System;
using System.Globalization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;


namespace Daldalio.Adaxes.BusinessRules
{
   /// <summary>
   /// Represents a business rule condition restricting the location of the
   /// target object.
   /// </summary>
   [DirectorySerializable]
   [ComVisible (true)]
   [Guid ("C3185BF3-544E-4698-9D35-A63EEA093579")]
   public class LocationCondition : 
      ConditionBase, 
      IAdmLocationCondition,
      IAdmLocationCondition2,
      IValueReferenceHolder
   {
      private IADsContainer container;
      private System.Guid containerGuid = System.Guid.Empty;
      private string containerDnTemplate;

      private ADM_ISOPERATOR_ENUM isOperator;
      private ADS_SCOPEENUM scope;

      private System.Nullable<System.Guid> cachedContainerGuid;

      /// <summary>
      /// Initializes a new instance of the <see cref="LocationCondition"/> 
      /// class.
      /// </summary>
      public LocationCondition ()
      {
         // Defaults: the target must be in the container or anywhere in its subtree.
         isOperator = ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
         Scope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
      }
      
      /// <summary>
      /// Initializes a new instance of the <see cref="LocationCondition"/> 
      /// class.
      /// </summary>
      public LocationCondition (
         ClientContext clientContext,
         bool pipelined) : 
         base (clientContext, pipelined)
      {
         isOperator = ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
         Scope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="LocationCondition"/> 
      /// class.
      /// </summary>
      public LocationCondition (
         IADsContainer container, 
         ADS_SCOPEENUM scope, 
         ADM_ISOPERATOR_ENUM isOperator,
         ClientContext clientContext,
         bool pipelined) : 
         base (clientContext, pipelined)
      {
         IsOperator = isOperator;
         Container = container;
         // The field is set directly, so the scope argument is not validated as it would be by the
         // Scope setter.
         this.scope = scope;
      }

      #region IAdmLocationCondition properties

      /// <summary>
      /// Gets or sets the IsOperator flag.
      /// </summary>
      [DirectorySerializableMember ("adm-IsOperator")]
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
      /// Gets or sets the container.
      /// </summary>
      /// <value>The container.</value>
      public IADsContainer Container
      {
         get
         {
            // Try to bind to the object if not bound yet.
            if (
               (container == null) &&
               (containerGuid != System.Guid.Empty))
            {
               // The bind is lazy and the result is kept, so a GUID-only condition, for example
               // one loaded from storage, binds once on first access.
               container = (IADsContainer) AdmObjectBinder.BindToObject (
                  containerGuid,
                  ClientContext, Pipelined);
            }
            return AdsiHelper.GetPipelined (container, Pipelined);
         }
         set
         {
            // Setting a container drops any stored GUID and cached GUID so the new object is used
            // from then on.
            container = AdsiHelper.GetPipelined (value, Pipelined);
            containerGuid = System.Guid.Empty;
            cachedContainerGuid = null;

            // Clear the Distinguished Name template.
            if (container != null)
            {
               containerDnTemplate = string.Empty;
            }
         }
      }

      /// <summary>
      /// Gets or sets the Scope flag.
      /// </summary>
      /// <exception cref="ArgumentException">
      /// When Scope is set neither to 
      /// <see cref="Daldalio.Adaxes.Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL"></see> 
      /// nor to 
      /// <see cref="Daldalio.Adaxes.Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_SUBTREE"></see>
      /// </exception>
      [DirectorySerializableMember ("adm-Scope", DefaultValue = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)]
      public ADS_SCOPEENUM Scope
      {
         set
         {
            // Only the two scopes that Test and OperatorName handle are accepted; anything else
            // would make them throw InvalidOperationException.
            if (
               (value != ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL) && 
               (value != ADS_SCOPEENUM.ADS_SCOPE_SUBTREE))
            {
               throw new ArgumentException (
                  Strings.ErrorLocationConditionInvalidScope);
            }
            scope = value;
         }
         get
         {
            return scope;
         }
      }

      #endregion

      /// <inheritdoc/>
      public override string WhatIsChecked
      {
         get
         {
            return ConditionNameTemplates.LocationConditionWhatIsChecked;
         }
      }

      /// <overloads>
      /// Gets a description of the condition.
      /// </overloads>
      /// <summary>
      /// Gets a description of the condition.
      /// </summary>
      /// <param name="objectName">The name of the object.</param>
      /// <returns>A string containing the description of the condition.</returns>
      /// <example>
      /// The description has the following form:
      /// <para>
      /// &lt;Target object name&gt; [is in | is not in] container 
      /// &lt;container name&gt; [and its subtree] 
      /// </para>
      /// </example>
      /// <remarks>
      /// NOTE: At the server side, the <b>WhatIsChecked</b> property of the
      /// condition is prepended to this description before assigning it to the
      /// <b>adm-ConditionDescription</b> attribute of a business rule.
      /// </remarks>
      public override string GetDescription (string objectName)
      {
         // The plain description uses bold tags around the container name; GetDescriptionXml
         // requests XML escaping instead.
         string containerDescription = GetContainerDisplayName (false);

         if (string.IsNullOrEmpty (containerDescription))
         {
            if (string.IsNullOrEmpty (objectName))
            {
               return string.Format (CultureInfo.CurrentCulture,
                  ConditionNameTemplates.LocationConditionDescriptionNoContainerTemplate,
                  this.OperatorName);
            }
            else
            {
               return string.Format (CultureInfo.CurrentCulture,
                  ConditionNameTemplates.LocationConditionDescriptionNoContainerWithObjectNameTemplate,
                  objectName, this.OperatorName);
            }
         }
         else
         {
            if (string.IsNullOrEmpty (objectName))
            {
               return string.Format (CultureInfo.CurrentCulture,
                  ConditionNameTemplates.LocationConditionDescriptionTemplate,
                  this.OperatorName,
                  containerDescription);
            }
            else
            {
               return string.Format (CultureInfo.CurrentCulture,
                  ConditionNameTemplates.LocationConditionDescriptionWithObjectNameTemplate,
                  objectName, this.OperatorName,
                  containerDescription);
            }
         }
      }

      /// <summary>
      /// Gets a description of the condition as XML string.
      /// </summary>
      /// <param name="objectName">
      /// The name of the object.
      /// </param>
      /// <returns>
      /// A <b>string</b> that contains the description of the condition, encoded 
      /// as a valid XML string.</returns>
      /// <remarks>
      /// NOTE: At the server side, the <b>WhatIsChecked</b> XML string of the
      /// condition is prepended to this description XML string before assigning it 
      /// to the <b>adm-ConditionDescription</b> attribute of a business rule.
      /// </remarks>
      public override string GetDescriptionXml (string objectName)
      {
         // The container name comes back already escaped for XML, so unlike the object and
         // operator names it is inserted without encoding.
         string containerValue = GetContainerDisplayName (true);
         string description;
         XmlEncoder encoder = new XmlEncoder ();

         if (string.IsNullOrEmpty (containerValue))
         {
            if (string.IsNullOrEmpty (objectName))
            {
               description = string.Format (CultureInfo.CurrentCulture,
                  ConditionNameTemplates.LocationConditionDescriptionNoContainerTemplate,
                  encoder.XmlElementTextEncode (this.OperatorName));
            }
            else
            {
               description = string.Format (CultureInfo.CurrentCulture,
                  ConditionNameTemplates.LocationConditionDescriptionNoContainerWithObjectNameTemplate,
                  encoder.XmlElementTextEncode (objectName), 
                  encoder.XmlElementTextEncode (this.OperatorName));
            }
         }
         else
         {
            if (string.IsNullOrEmpty (objectName))
            {
               description = string.Format (CultureInfo.CurrentCulture,
                  ConditionNameTemplates.LocationConditionDescriptionTemplate,
                  encoder.XmlElementTextEncode (this.OperatorName),
                  containerValue);
            }
            else
            {
               description = string.Format (CultureInfo.CurrentCulture,
                  ConditionNameTemplates.LocationConditionDescriptionWithObjectNameTemplate,
                  encoder.XmlElementTextEncode (objectName), 
                  encoder.XmlElementTextEncode (this.OperatorName),
                  containerValue);
            }
         }

         encoder.Close ();
         return FormattedMessageXml.BuildDocument (description);
      }

      /// <summary>
      /// Gets or sets the distinguished name (DN) template of the container.
      /// </summary>
      /// <remarks>If this property is set to <b>null</b> or empty string, the
      /// <b>Container</b> property is used to obtain the container for this
      /// condition. Otherwise, the <b>ContainerDnTemplate</b> is used by a 
      /// command processing the object to obtain the container object. The 
      /// processing command will try to retrieve the container object by binding 
      /// to an object with the specified distinguished name. If the processing
      /// command fails to retrieve a container object in this way (if, for 
      /// example, it fails to bind to the object because of an insufficient
      /// administrator rights), then the condition fails. </remarks>
      [DirectorySerializableMember ("adm-ContainerDNTemplate")]
      public string ContainerDnTemplate
      {
         get
         {
            return containerDnTemplate;
         }
         set
         {            
            containerDnTemplate = value;

            //Clear the container when the template is specified
            if (!string.IsNullOrEmpty (containerDnTemplate))
            {
               container = null;
               containerGuid = System.Guid.Empty;
               cachedContainerGuid = null;
            }
         }
      }

      #region IAdmLocationCondition2 Members

      /// <summary>
      /// This method does nothing and is needed for correct support of 
      /// IAdmLocationCondition2 by the Microsoft Transaction Server.
      /// </summary>
      public void PingIAdmLocationCondition2 ()
      {
      }

      #endregion

      #region Overriden ConditionBase methods

      /// <inheritdoc/>
      /// <param name="command">
      /// The command whose target object is tested.
      /// </param>
      /// <exception cref="ArgumentNullException">
      /// Thrown when <paramref name="command"/> is <b>null</b>.
      /// </exception>
      /// <exception cref="ArgumentException">
      /// Thrown when the target object of <paramref name="command"/> is <b>null</b>.
      /// </exception>
      /// <exception cref="InvalidOperationException">
      /// Thrown when <b>Scope</b> is set to a value other than
      /// <see cref="Daldalio.Adaxes.Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL"/>
      /// or
      /// <see cref="Daldalio.Adaxes.Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_SUBTREE"/>
      /// </exception>
      public override bool Test (ICommand command)
      {
         if (command == null)
         {
            throw new ArgumentNullException ("command");
         }

         if (command.TargetObject == null)
         {
            throw new ArgumentException (
               string.Format (
                  CultureInfo.CurrentCulture,
                  Strings.ErrorTestConditionTargetObjectIsNullTemplate, 
                  GetType ().FullName));
         }

         // The container GUID is resolved once per instance and reused for later targets; setting
         // Container, ContainerGuid or ContainerDnTemplate resets the cache, and Clone clears it
         // so a copy resolves its own template.
         if (!cachedContainerGuid.HasValue)
         {
            cachedContainerGuid = GetContainerGuid (command);
         }

         // Compare the GUID of the container object the target object is 
         // located in with the GUID of the container.
         object[] containersTarget;
         // An empty cached GUID means no container was set or it does not exist; the object then
         // counts as outside every container, so only ADM_ISNOT passes. A DN template that could
         // not be bound fails the condition. The empty GUID is cached too, so a failed lookup is
         // not retried for this instance.
         byte[] containerGuid = cachedContainerGuid.Value.ToByteArray ();
         if (cachedContainerGuid.Value == System.Guid.Empty)
         {
            return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT &&
               string.IsNullOrEmpty (ContainerDnTemplate);
         }
         try
         {
            containersTarget = (object []) (
               (IAdmTop) command.TargetObject).Ancestors;
         }
         catch (System.Runtime.InteropServices.COMException exception)
         {
            // This specific COM error while reading Ancestors is treated like having no ancestors:
            // the target is in no container, so the result depends only on the operator.
            if (exception.ErrorCode == -2147463155)
            {
               return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
            }
            throw;
         }

         //Check whether the target object has the parents at all.
         if ((containersTarget == null) || (containersTarget.Length == 0))
         {
            return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
         }

         if (Scope == ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
         {
            // Scope ADS_SCOPE_ONELEVEL means that we need to compare only the 
            // direct parent of the target object with the container of the condition.
            byte[] containerTarget = (byte[]) (containersTarget [0]);
            // Equivalent to (parent matches) == (operator is ADM_IS); an operator other than
            // ADM_IS or ADM_ISNOT always yields false here.
            return
               ((ByteArrayComparer.Default.Compare (containerTarget, containerGuid)
                 == 0)
                &&
                 (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS))
               ||
               ((ByteArrayComparer.Default.Compare (containerTarget, containerGuid)
                 != 0)
                &&
                 (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT))
               ? true : false;
         }
         else if (Scope == ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
         {
            // Scope ADS_SCOPE_SUBTREE means that we need to compare all the
            // parents of the target object with the container of the condition.
            foreach (byte[] containerTarget in containersTarget)
            {
               if (ByteArrayComparer.Default.Compare (containerTarget, containerGuid) == 0)
               {
                  return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
               }
            }
            return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
         }
         else
         {
            // Reachable only if the scope field holds another value, since the Scope setter
            // rejects everything but ONELEVEL and SUBTREE; the third constructor assigns the field
            // directly and bypasses that check.
            throw new InvalidOperationException ();
         }
      }

      #endregion

      #region IValueReferenceHolder Members

      /// <inheritdoc/>
      public void ResolveContainedValueReferences (
         IAdmTop targetObject,
         IPropertyValueRetriever customRetriever,
         out string[] warnings)
      {
         // Warnings stay null when there is no template to resolve.
         warnings = null;
         if (!string.IsNullOrEmpty (ContainerDnTemplate))
         {
            ValueReferencesHelper resolveHelper = new ValueReferencesHelper (
               Strings.ErrorInvalidReferenceInDnTemplate,
               Strings.ErrorInvalidReferencesInDnTemplate,
               string.Empty);

            // Assigning through the property replaces the template with its resolved DN and resets
            // the cached GUID, so the next Test binds to the resolved container.
            ContainerDnTemplate = resolveHelper.ResolveValueReference (
               ContainerDnTemplate, 
               targetObject, 
               customRetriever);

            warnings = resolveHelper.Warnings;
         }
      }

      #endregion

      #region ICloneable Members

      /// <inheritdoc/>
      public new object Clone ()
      {
         LocationCondition newCondition = (LocationCondition) base.Clone ();
         // The copy must not reuse a GUID resolved from this instance's template or target.
         newCondition.cachedContainerGuid = null;
         return newCondition;
      }

      /// <inheritdoc/>
      protected override string[] GetInvolvedProperties ()
      {
         return null;
      }

      #endregion

      #region Internal Properties

      /// <summary>
      /// Gets or sets the container GUID.
      /// </summary>
      /// <value>The container GUID.</value>
      [DirectorySerializableMember ("adm-ContainerGuid")]
      public System.Guid ContainerGuid
      {
         get
         {
            // A stored GUID is returned without binding; otherwise the Container getter may bind
            // and throw a COM error when the object no longer exists, which callers here catch.
            if (containerGuid != System.Guid.Empty)
            {
               return containerGuid;
            }
            else
            {
               if (Container == null)
               {
                  return System.Guid.Empty;
               }
               else
               {
                  return ((IAdmObject)AdsiHelper.GetPipelined (Container, false)).ObjectInfo.ObjectGuid;
               }
            }
         }
         set
         {
            // Container is cleared first because its setter also empties containerGuid; the order
            // keeps the new value.
            Container = null;
            containerGuid = value;
            cachedContainerGuid = null;
         }
      }

      #endregion

      #region Private Properties

      private string OperatorName
      {
         get
         {
            // An operator outside ADM_IS and ADM_ISNOT gets an "unknown" text instead of an
            // exception so a description can still be shown; an invalid scope still throws.
            if (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS)
            {
               switch (Scope)
               {
                  case ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL:
                     return ConditionNameTemplates.LocationConditionDescriptionInContainerOne;
                  case ADS_SCOPEENUM.ADS_SCOPE_SUBTREE:
                     return ConditionNameTemplates.LocationConditionDescriptionInContainerSubTree;
                  default:
                     throw new InvalidOperationException ();
               }
            }
            else if (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT)
            {
               switch (Scope)
               {
                  case ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL:
                     return ConditionNameTemplates.LocationConditionDescriptionNotInContainerOne;
                  case ADS_SCOPEENUM.ADS_SCOPE_SUBTREE:
                     return ConditionNameTemplates.LocationConditionDescriptionNotInContainerSubTree;
                  default:
                     throw new InvalidOperationException ();
               }
            }
            else
            {
               return ConditionNameTemplates.LocationConditionDescriptionUnknownOperator;
            }
         }
      }
      #endregion

      /// <inheritdoc/>
      public override bool Equals (object obj)
      {
         LocationCondition condition = obj as LocationCondition;
         
         if (condition == null)
         {
            return false;
         }

         // A missing container is read as the empty GUID so conditions pointing at deleted objects
         // can still be compared instead of throwing.
         System.Guid containerGuid;
         try
         {
            containerGuid = ContainerGuid;
         }
         catch (System.Runtime.InteropServices.COMException exception)
         {
            if (exception.ErrorCode == ComHresult.FromWin32 (
               ComHresult.ERROR_DS_NO_SUCH_OBJECT))
            {
               // Guid can't be retrieved because container object doesn't exist:
               containerGuid = System.Guid.Empty;
            }
            else
            {
               throw;
            }
         }

         System.Guid conditionContainerGuid;
         try
         {
            conditionContainerGuid = condition.ContainerGuid;
         }
         catch (System.Runtime.InteropServices.COMException exception)
         {
            if (exception.ErrorCode == ComHresult.FromWin32 (
               ComHresult.ERROR_DS_NO_SUCH_OBJECT))
            {
               // Guid can't be retrieved because container object doesn't exist:
               conditionContainerGuid = System.Guid.Empty;
            }
            else
            {
               throw;
            }
         }
         
         // Conditions differ when only one of them has a template; when both have one, the strings
         // must match exactly.
         if (
            (string.IsNullOrEmpty (ContainerDnTemplate) !=
             string.IsNullOrEmpty (condition.ContainerDnTemplate)))
         {
            return false;
         }

         if ((!string.IsNullOrEmpty (ContainerDnTemplate)) &&
            (ContainerDnTemplate != condition.ContainerDnTemplate))
         {
            return false;
         }

         return
            base.Equals (obj) &&
            IsOperator == condition.IsOperator &&
            containerGuid == conditionContainerGuid &&
            Scope == condition.Scope;
      }

      /// <inheritdoc/>
      public override int GetHashCode ()
      {
         int result = 
               base.GetHashCode () ^
               IsOperator.GetHashCode () ^
               Scope.GetHashCode ();

         System.Guid containerGuid;
         try
         {
            containerGuid = ContainerGuid;
         }
         catch (System.Runtime.InteropServices.COMException exception)
         {
            if (exception.ErrorCode == ComHresult.FromWin32 (
               ComHresult.ERROR_DS_NO_SUCH_OBJECT))
            {
               // Guid can't be retrieved because container object doesn't exist:
               containerGuid = System.Guid.Empty;
            }
            else
            {
               throw;
            }
         }

         // The empty GUID and an empty template add nothing, so conditions that Equals treats as
         // equal in those cases also hash alike.
         if (containerGuid != System.Guid.Empty)
         {
            result ^= containerGuid.GetHashCode ();
         }
         if (!string.IsNullOrEmpty (ContainerDnTemplate))
         {
            result ^= ContainerDnTemplate.GetHashCode ();
         }
         
         return result;
      }


      /// <summary>
      /// Returns an empty string only when there is no template and no container; callers then use
      /// the no-container description templates.
      /// </summary>
      private string GetContainerDisplayName (bool formatForXml)
      {
         ObjectNameFormattingOptions nameFormatting =
            ObjectNameFormattingOptions.IncludeParentPath;

         if (formatForXml)
         {
            nameFormatting |= ObjectNameFormattingOptions.FormattedMessageXml;
         }
         else
         {
            nameFormatting |= ObjectNameFormattingOptions.SurroundWithEnclosingSymbols;
         }
         
         if (!string.IsNullOrEmpty (ContainerDnTemplate))
         {
            // A template with unresolved references cannot be bound, so it is shown as text rather
            // than resolved to an object name.
            if (ValueReferenceExpression.ContainsValueReferences (
                  ContainerDnTemplate))
            {
               return FormattedMessageUtils.EncloseObjectName (
                  ContainerDnTemplate, formatForXml);
            }
            else
            {
               return ObjectNameHelper.GetObjectName (
                  new AdsPath ("Adaxes", null, ContainerDnTemplate),
                  nameFormatting);
            }
         }

         IADsContainer container;
         try
         {
            container = AdsiHelper.GetPipelined (Container, false);
         }
         catch (System.Runtime.InteropServices.COMException comException)
         {
            if (comException.ErrorCode == 
               ComHresult.FromWin32 (ComHresult.ERROR_DS_NO_SUCH_OBJECT))
            {
               // This may occur if we are exporting a condition that refers to a
               // container which no longer exist. Use the GUID of the container
               // to build the object name then:
               return ObjectNameHelper.GetObjectName (
                  new AdsPath (containerGuid),
                  nameFormatting);
            }
            else
            {
               throw;
            }
         }
         if (container == null)
         {
            return string.Empty;
         }
         else
         {
            return ObjectNameHelper.GetObjectName (
               (IADs) container,
               nameFormatting);
         }
      }

      private System.Guid GetContainerGuid (ICommand command)
      {
         // A non-empty template takes precedence over a stored container or GUID, matching the
         // setters, which clear the container when a template is set.
         if (!string.IsNullOrEmpty (ContainerDnTemplate))
         {
            try
            {
               IAdmObject container = 
                  AdmObjectBinder.BindToObject (
                     new AdsPath ("Adaxes", 
                                  null, ContainerDnTemplate),
                     ClientContext, false);

               return container.ObjectInfo.ObjectGuid;
            }
            catch (Exception exception)
            {
               if (exception is InvalidDNException)
               {
                  string conditionDescription =
                     GetDescription (
                        ObjectNameHelper.GetObjectName ((IADs) command.TargetObject,
                           ObjectNameFormattingOptions.None));

                  // Do not print the whole DN, it can contain
                  // sequence "%{...}" which will be replaced by templates.
                  Logger.Log (2102, 
                     exception.Message,
                     conditionDescription);
               }

               return System.Guid.Empty;
            }
         }
         else
         {
            try
            {
               return ContainerGuid;
            }
            catch (System.Runtime.InteropServices.COMException exception)
            {
               if (exception.ErrorCode == ComHresult.FromWin32 (
                  ComHresult.ERROR_DS_NO_SUCH_OBJECT))
               {
                  // Guid can't be retrieved because container object doesn't exist:
                  return System.Guid.Empty;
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
