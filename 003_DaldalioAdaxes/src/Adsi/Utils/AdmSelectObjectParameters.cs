/*
 * Holds the options for selecting directory objects: a base object reference, search criteria, a
 * search scope and whether more than one object may be picked. SetCriteria puts a new Criteria in
 * place of null, and the field starts as a new Criteria. ToAdmSelectObjectParameters turns any
 * interface implementation into this class, reusing an existing instance and otherwise building a
 * copy through the copying constructor.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Criteria;

namespace Daldalio.Adaxes.Adsi.Utils
{
	/// <summary>
	/// Provides additional data to control the SelectObject method.
	/// </summary>
	[Serializable, ComVisible(true), Guid("86D817FF-BCDB-4CAA-860B-4DA7035DBEEC")]
	public class AdmSelectObjectParameters : IAdmSelectObjectParameters, ICloneable
	{
		private IAdmObjectReference baseObject;
		private Directory.Criteria.Criteria criteria = new Directory.Criteria.Criteria();
		private ADS_SCOPEENUM scope;
		private bool allowMultipleSelection;

		/// <summary>
		/// Constructor.
		/// </summary>
		public AdmSelectObjectParameters()
		{
		}

		/// <summary>
		/// Constructor, makes a deep copy of given parameters.
		/// </summary>
		/// <param name="p">parameters.</param>
		public AdmSelectObjectParameters(IAdmSelectObjectParameters p)
		{
			if (p == null)
				throw new ArgumentNullException("p");

			this.baseObject = p.BaseObject;
			// The criteria are passed through Clone before being stored, but the base object
			// reference is assigned as is, unlike Clone below, which wraps it in a new
			// AdmObjectReference.
			this.SetCriteria(p.GetCriteria().Clone());
			this.scope = p.Scope;
			this.allowMultipleSelection = p.AllowMultipleSelection;
		}

		public IAdmObjectReference BaseObject
		{
			get { return baseObject; }
			set { baseObject = value; }
		}

		public ADS_SCOPEENUM Scope
		{
			get { return scope; }
			set { scope = value; }
		}

		public bool AllowMultipleSelection
		{
			get { return allowMultipleSelection; }
			set { allowMultipleSelection = value; }
		}

		public IAdmCriteria GetCriteria()
		{
			return criteria;
		}

		public void SetCriteria(IAdmCriteria criteriaArg)
		{
			// The cast throws InvalidCastException for any IAdmCriteria that is not a
			// Directory.Criteria.Criteria or a subclass of it.
			criteria = (Directory.Criteria.Criteria)(criteriaArg ?? new Directory.Criteria.Criteria());
		}

		public object Clone()
		{
			// MemberwiseClone copies scope and allowMultipleSelection directly. The two reference
			// fields are then reassigned: one gets a new AdmObjectReference built from the base
			// object, the other gets the result of criteria.Clone().
			AdmSelectObjectParameters p = (AdmSelectObjectParameters)MemberwiseClone();
			if (p.baseObject != null)
				p.baseObject = new AdmObjectReference(p.baseObject);

			p.criteria = this.criteria.Clone();
			return p;
		}

		/// <summary>
		/// Converts this instance to an <see cref="AdmSelectObjectParameters"/>.
		/// </summary>
		public static AdmSelectObjectParameters ToAdmSelectObjectParameters(IAdmSelectObjectParameters interfaceInstance)
		{
			if (interfaceInstance == null)
				throw new ArgumentNullException("interfaceInstance");

			// ReSharper disable once ReplaceWithSingleAssignment.False
			var instance = interfaceInstance as AdmSelectObjectParameters;
			// Only foreign implementations are copied. An existing AdmSelectObjectParameters is
			// returned itself, so changes made to the result also reach the caller's object.
			if (instance == null)
				instance = new AdmSelectObjectParameters(interfaceInstance);

			return instance;
		}
	}
}
