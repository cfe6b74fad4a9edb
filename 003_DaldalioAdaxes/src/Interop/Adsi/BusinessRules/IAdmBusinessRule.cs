using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// Interface to support operations on a single business rule
    /// </summary>
    [ComVisible(true)]
    [Guid("29163E94-E30B-4115-83F0-CCC7D2B13C6F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmBusinessRule : IAdmTop
    {
        /// <summary>
        /// The RuleName of the business rule
        /// </summary>
        string RuleName { get;}

        /// <summary>
        /// The Description of the business rule
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// The ObjectType to which this business rule will be applied
        /// </summary>
        string ObjectType { get; set; }

        /// <summary>
        /// The AdditionalObjectType to which this business rule will be applied
        /// </summary>
        string AdditionalObjectType { get; set; }

        /// <summary>
        /// Gets or sets the type of the operation which will trigger this businessRule
        /// </summary>
        string OperationType { get; set; }

        /// <summary>
        /// Execution moment
        /// </summary>
        ADM_BUSINESSRULEEXECMOMENT_ENUM ExecutionMoment { get; set; }

        /// <summary>
        /// A collection of ConditionedActions objects
        /// </summary>
        IAdmCollection ConditionedActions { get;}

        /// <summary>
        /// A collection of ActivityScopeItem objects
        /// </summary>
        IAdmCollection ActivityScopeItems { get;}

        /// <summary>
        ///  Indicates whether the business rule is disabled
        /// </summary>
        bool Disabled { get; set; }

        /// <summary>
        /// Determines whether a particular object is in the scope of this business rule
        /// </summary>
        /// <param name="obj">The input object</param>
        /// <returns>True if object is in scope; false otherwise.</returns>
        bool IsInScope([In] IAdmTop obj);

        /// <summary>
        /// Finds a collection of objects to which this businessRule will be applied
        /// </summary>
        /// <returns>
        /// An IUnknown interface that provides access to a collection of the affected objects.
        /// </returns>
        [ return: MarshalAs( UnmanagedType.IUnknown)]
        object FindAffectedObjects();

        /// <summary>
        /// Returns business rules ordered as they will run, so callers can reason about which rule
        /// acts first when several match the same operation.
        /// </summary>
        IAdmBusinessRule[] GetBusinessRulesInExecutionOrder();
    }
}
