/*
 * Supplies a folder path to the list view data provider of type Favorites; the path is stored as
 * set and stays null until assigned.
 */
namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders
{
public class FavoritesListViewDataProviderParams : ListViewDataProviderParams
{
#region Public members

public override ListViewDataProviderType ProviderType
{
get
{
return ListViewDataProviderType.Favorites;
}
}


public string FolderPath
{
get
{
return this.folderPath;
}
set
{
this.folderPath = value;
}
}

#endregion

#region Private members

private string folderPath;
#endregion
}
}
