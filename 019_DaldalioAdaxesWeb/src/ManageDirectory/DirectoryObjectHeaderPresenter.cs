/*
 * Fills a directory object's header view. The base presenter shows the object name taken from its
 * ADS path, HTML-encoded. The simple variant also shows a class icon, with the class display name
 * as alt text, and the HTML-encoded description. It adds description to the properties to load
 * because it reads that value from the snapshot.
 */
using System;
using System.Web;

using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	public class DirectoryObjectHeaderPresenter<T> : PresenterBase<T> where T : IDirectoryObjectHeader
	{
		public DirectoryObjectHeaderPresenter(T view) : base(view)
		{
		}

		/// <summary>
		/// Subclasses add the attributes their Load reads from the snapshot; the base needs none.
		/// </summary>
		public virtual void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
		{
		}

		public override void Load()
		{
			View.Name = HttpUtility.HtmlEncode(AdsiHelper.ExtractObjectName(View.TargetObjectContext.Snapshot.AdsPath));
		}
	}

	public class SimpleDirectoryObjectHeaderPresenter<T> : DirectoryObjectHeaderPresenter<T> where T : ISimpleDirectoryObjectHeader
	{
		public SimpleDirectoryObjectHeaderPresenter(T view) : base(view)
		{
		}

		public override void Load()
		{
			base.Load();

			string objectIconFileName = ObjectIconFileName;
			string objectIconAltText = AdsiSchemaHelper.GetObjectClassDisplayName(View.TargetObjectContext.Snapshot.Class);
			View.SetObjectIconInfo(objectIconFileName, objectIconAltText);

			View.Description = HttpUtility.HtmlEncode(AdsiHelper.GetSinglePropertyValue<string>(View.TargetObjectContext.Snapshot.PropertyList, "description"));
		}

		public override void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
		{
			if (propertiesToLoad == null)
			{
				throw new ArgumentNullException("propertiesToLoad");
			}

			base.AddPropertiesToLoad(propertiesToLoad);
			propertiesToLoad.Add("description");
		}

		/// <summary>
		/// Falls back to UnknownObjectIcon when the class has no configured object type or that
		/// type has no big icon.
		/// </summary>
		protected virtual string ObjectIconFileName
		{
			get
			{
				DirectoryObjectType objectType = WebConfig.Current.GetObjectType(View.TargetObjectContext.Snapshot.Class);
				if (objectType == null)
				{
					return View.UnknownObjectIcon;
				}
				string icon = objectType.GetIcon(DirectoryObjectIconType.Big);
				if (icon == null)
				{
					return View.UnknownObjectIcon;
				}
				return icon;
			}
		}
	}
}
