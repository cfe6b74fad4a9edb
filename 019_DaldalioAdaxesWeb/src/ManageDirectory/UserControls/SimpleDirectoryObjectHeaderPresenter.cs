/*
 * Adds the object icon, the class display name and the HTML-encoded description to the base
 * directory object header. It also requests the description property so that Load can read it.
 */
using System;
using System.Web;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;

 namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	public class SimpleDirectoryObjectHeaderPresenter<T>
		: DirectoryObjectHeaderPresenter<T> where T : ISimpleDirectoryObjectHeader
	{
		public SimpleDirectoryObjectHeaderPresenter(T view) : base(view)
		{
		}


		public override void Load()
		{
			base.Load();

			//sets the object icon and object class
			string objectIconFileName = ObjectIconFileName;
			string objectClassName = AdsiSchemaHelper.GetObjectClassDisplayName(View.TargetObjectInfo.ObjectType);
			View.SetObjectIconInfo(objectIconFileName, objectClassName);

			//sets additional properties
			View.Description = HttpUtility.HtmlEncode(View.TargetObjectInfo.GetPropertyValue<string>("description"));
		}


		/// <summary>
		/// Subclasses can override this to pick a different icon; by default the target object's
		/// large icon is used.
		/// </summary>
		protected virtual string ObjectIconFileName
		{
			get { return View.TargetObjectInfo.Icons.Big; }
		}


		public override void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
		{
			if (propertiesToLoad == null)
				throw new ArgumentNullException("propertiesToLoad");

			base.AddPropertiesToLoad(propertiesToLoad);
			propertiesToLoad.Add("description");
		}
	}
}
