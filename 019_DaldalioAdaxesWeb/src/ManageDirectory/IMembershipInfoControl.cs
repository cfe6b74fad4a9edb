using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    /// <summary>
    /// <para>The interface implemented by the 
    /// <see cref="T:MembershipInfoControl">membership control</see>
    /// of the main content area. 
    /// </para>
    /// </summary>
    /// <remarks>
    /// <para>A membership control implementing this interface 
    /// performs a very simple
    /// function, namely, it displays a list of groups.</para>
    /// </remarks>
    public interface IMembershipInfoControl : IViewBase
    {
        /// <summary>
        /// Gets or sets the grid search filter.
        /// </summary>
        /// <value>The grid search filter.</value>
        string GridSearchFilter { get; set; }
        /// <summary>
        /// Gets a value indicating whether to show nested groups membership.
        /// </summary>
        /// <value><c>true</c> if [show nested]; otherwise, <c>false</c>.</value>
        bool ShowNested { get; }
        /// <summary>
        /// Gets the target object.
        /// </summary>
        /// <value>The target object.</value>
        IAdmTop TargetObject { get; }

    }
}
