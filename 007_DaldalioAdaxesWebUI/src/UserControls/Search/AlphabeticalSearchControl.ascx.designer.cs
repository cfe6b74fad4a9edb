using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.UserControls.Search
{
	public partial class AlphabeticalSearchControl
	{
		protected HtmlTable SearchInTable;
		protected Image AddValueSampleImg;
		protected Image RemoveValueSampleImg;
		protected DirectoryDropDownList DirectoryDropDownList;
		protected UpdatePanel GridUpdatePanel;
		protected Panel LettersPanel;
		protected Repeater LettersRepeater;
		protected DropDownList LanguagesDropDownList;
		protected Panel ObjectTypeCheckBoxesPanel;
		protected ObjectTypeCheckBoxesPanel CBPanel;
		protected Panel Separator;
		protected DirectoryObjectGrid Grid;
	}
}
