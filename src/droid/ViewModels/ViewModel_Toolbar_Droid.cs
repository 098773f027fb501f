using ruff.droid.Adapters;

namespace ruff.droid.ViewModels
{
    /// <summary>Holds the toolbar row and the find row once Adapter_Toolbar has made them.</summary>
    public class ViewModel_Toolbar_Droid
    {
        private static RecyclerView_Toolbar_Search _search;
        private static RecyclerView_Toolbar _toolbar;

        public void setSearch(RecyclerView_Toolbar_Search search)
        {
            _search = search;
        }

        public void setToolbar(RecyclerView_Toolbar toolbar)
        {
            _toolbar = toolbar;
        }

        /// <summary>The toolbar row, or null before it is made</summary>
        public static RecyclerView_Toolbar Toolbar()
        {
            return _toolbar;
        }
    }
}
