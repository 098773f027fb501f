/*
 * Adapter for a RecyclerView whose pages are a toolbar and, at position 1, a search bar.
 * GetItemViewType returns layout resource ids, and OnCreateViewHolder inflates the matching
 * layout, keeps the holder in _search or _toolbar and hands it to the view model. Reset scrolls
 * back from the search page. The last constructed instance is published through Instance() for
 * code that needs the toolbar or its view model.
 */
using Android.Content;
using Android.Content.Res;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using ruff.droid.ViewModels;
using System;
using System.Collections.Generic;

namespace ruff.droid.Adapters
{
    public class Adapter_Toolbar : Adapter_RecyclerView
    {
        /// <summary>
        /// Set by each constructor call, so Instance() returns the most recent adapter.
        /// </summary>
        private static Adapter_Toolbar _instance;

        private RecyclerView_Toolbar_Search _search;
        private RecyclerView_Toolbar _toolbar;

        private List<string> _sections;
        /// <summary>
        /// Every holder created, in creation order; its count gives each new holder its index.
        /// </summary>
        private List<RecyclerView.ViewHolder> _views = new List<RecyclerView.ViewHolder>();

        private ViewModel_Toolbar_Droid _viewModel;

        public Adapter_Toolbar(AndroidX.RecyclerView.Widget.RecyclerView recyclerView, Context context, List<string> sections)
        {
            _instance = this;

            this._context = context;
            this._recyclerView = recyclerView;
            // The listener is stored in _listener so the base class position methods work.
            this._recyclerView.AddOnScrollListener(_listener = new RecyclerViewOnScrollListener(this));
            this._sections = sections;
            this._viewModel = new ViewModel_Toolbar_Droid();
        }

        // view
        public override int GetItemViewType(int position)
        {
            try
            {
                // Layout ids double as view types, so OnCreateViewHolder can branch on the same
                // id. For example, with three sections, positions 0 and 2 get the toolbar layout
                // and 1 gets the search layout.
                switch (position)
                {
                    // search
                    case 1:
                        return Resource.Layout.RecyclerView_Toolbar_Search;
                    // toolbar
                    default:
                        return Resource.Layout.RecyclerView_Toolbar;
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            try
            {
                if (viewType == Resource.Layout.RecyclerView_Toolbar_Search)
                {
                    var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.RecyclerView_Toolbar_Search, parent, false);
                    // Each new holder replaces the field, so _search and _toolbar always refer to
                    // the latest holders.
                    _search = new RecyclerView_Toolbar_Search(view, _views.Count);
                    _views.Add(_search);
                    _viewModel.setSearch(_search);
                    return _search;
                }
                else
                {
                    var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.RecyclerView_Toolbar, parent, false);
                    _toolbar = new RecyclerView_Toolbar(view, _views.Count);
                    _toolbar.init();
                    _views.Add(_toolbar);
                    _viewModel.setToolbar(_toolbar);
                    return _toolbar;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Binding only marks a holder as loaded the first time; later binds return early. A holder
        /// that is not a RecyclerView_Item throws and is ignored.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {

                if (((RecyclerView_Item)holder)._loaded)
                {
                    return;
                }

                var item = holder as RecyclerView_Item;

                item._loaded = true;
            }
            catch (Exception)
            {
            }
        }

        public override void Post()
        {
        }

        public void Reset()
        {
            // Only acts when the listener reports the search page. It scrolls back to position 0,
            // calls the search holder's Reset and removes highlighted characters through its view
            // model.
            if (GetItemPosition() == 1)
            {
                this._recyclerView.SmoothScrollToPosition(0);
                this._search.Reset();
                this._search._viewModel.removeHighlightedCharsInText();
            }
        }

        /// <summary>
        /// The item count follows the section list given to the constructor, not the number of
        /// layouts.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                return _sections.Count;
            }
        }

        public RecyclerView_Toolbar Toolbar()
        {
            return this._toolbar;
        }

        public ViewModel_Toolbar_Droid ViewModel
        {
            get
            {
                return this._viewModel;
            }
        }



        public static Adapter_Toolbar Instance()
        {
            return _instance;
        }
    }


    public class RecyclerView_Item : RecyclerView.ViewHolder
    {
        public int _index { get; set; }
        public bool _loaded { get; set; }

        public View _view { get; set; }

        public RecyclerView_Item(View view, int index) : base(view)
        {
            this._index = index;
            this._loaded = false;
            this._view = view;
        }
    }
}
