/*
 * Groups the four DirectoryObjectView instances used for one object type (details, create, modify
 * and rename) and can switch all of them to read-only in one call.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
	using System;
	using Sections;


public class ObjectTypeConfiguration
{
	readonly string objectType;
	DirectoryObjectView detailsView;
	DirectoryObjectView createView;
	DirectoryObjectView modifyView;
	DirectoryObjectView renameView;

	public ObjectTypeConfiguration(string objectType,
		DirectoryObjectView detailsView, DirectoryObjectView createView,
		DirectoryObjectView modifyView, DirectoryObjectView renameView)
	{
		// All four views are required because MakeReadOnly dereferences each one. The objectType
		// string is not checked and may be null.
		if (detailsView == null)
			throw new ArgumentNullException("detailsView");
		if (createView == null)
			throw new ArgumentNullException("createView");
		if (modifyView == null)
			throw new ArgumentNullException("modifyView");
		if (renameView == null)
			throw new ArgumentNullException("renameView");

		this.objectType = objectType;
		this.detailsView = detailsView;
		this.createView = createView;
		this.modifyView = modifyView;
		this.renameView = renameView;
	}

	public string ObjectType
	{
		get { return objectType; }
	}

	public DirectoryObjectView DetailsView
	{
		get { return detailsView; }
	}

	public DirectoryObjectView CreateView
	{
		get { return createView; }
	}

	public DirectoryObjectView ModifyView
	{
		get { return modifyView; }
	}

	public DirectoryObjectView RenameView
	{
		get { return renameView; }
	}

	public void MakeReadOnly()
	{
		// The views are frozen in a fixed order. If one call throws, the views after it stay
		// unchanged, so a failure can leave the set only partly read-only.
		detailsView.MakeReadOnly();
		createView.MakeReadOnly();
		modifyView.MakeReadOnly();
		renameView.MakeReadOnly();
	}
}
}
