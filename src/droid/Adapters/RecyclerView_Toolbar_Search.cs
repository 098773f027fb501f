/*
 * Backs the toolbar's search row: a query field, a match counter and previous/next arrows around a
 * find-handler view model. Pressing Enter runs a search and shows the counter as "current /
 * total", with the arrows visible only for more than one match; the arrows and a tap on the
 * counter step through matches. Editing the query clears old highlights and underline spans and
 * hides the arrows. The most recently constructed row is exposed through a static Instance() so
 * the formatting toolbar's search button can focus it.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using System;

namespace ruff.droid.Adapters
{
	public class RecyclerView_Toolbar_Search : RecyclerView_Item
	{
	    /// <summary>
	    /// Set by each constructor call, so it refers to the latest row; null before the first one.
	    /// </summary>
	    private static RecyclerView_Toolbar_Search _instance;

		public TextView _count;
        
        public AppCompatImageView _next;
        public AppCompatImageView _prev;

		public EditText _search;

		public ViewModels.ViewModel_FindHandler_Droid _viewModel;

        /// <summary>
        /// Handles the Enter key on the query field.
        /// </summary>
        private class OnKeyListener : Java.Lang.Object, Android.Views.View.IOnKeyListener
        {
            RecyclerView_Toolbar_Search _searchRow;

            public OnKeyListener(RecyclerView_Toolbar_Search searchRow)
            {
                _searchRow = searchRow;
            }

            public bool OnKey(View v, [GeneratedEnum] Keycode keyCode, KeyEvent e)
            {
                // Acts on key-up only, so one Enter press runs a single search. Returning true
                // consumes the key; other keys return false and reach the field as usual.
                if(e.Action == KeyEventActions.Up && keyCode == Keycode.Enter)
                {   
                    // Focus moves to the textarea before the search runs.
                    Fragment_Textarea.Instance().Textarea().RequestFocus();

                    _searchRow._viewModel.find(_searchRow._search.Text);

                    _searchRow._count.Text = _searchRow._viewModel.matchOn().ToString() + " / " + _searchRow._viewModel.numMatches().ToString();
                    
                    // With zero or one match the arrows are hidden, since there is nothing to step
                    // to.
                    if(_searchRow._viewModel.numMatches() > 1)
                    {
                        _searchRow._prev.Visibility = ViewStates.Visible;
                        _searchRow._next.Visibility = ViewStates.Visible;
                    }   
                    else
                    {
                        _searchRow._prev.Visibility = ViewStates.Invisible;
                        _searchRow._next.Visibility = ViewStates.Invisible;
                    }

                    return true;
                }
                return false;
            }
        }

        public RecyclerView_Toolbar_Search(View view, int index) : base(view, index)
		{
			_instance = this;

			_viewModel = new ViewModels.ViewModel_FindHandler_Droid();

			_count = view.FindViewById<TextView>(ruff.Droid.Resource.Id.adapter_toolbar_search_count);
            _next = view.FindViewById<AppCompatImageView>(ruff.Droid.Resource.Id.adapter_toolbar_search_next);
            _prev = view.FindViewById<AppCompatImageView>(ruff.Droid.Resource.Id.adapter_toolbar_search_prev);
			_search = view.FindViewById<EditText>(ruff.Droid.Resource.Id.adapter_toolbar_search);

            _search.SetOnKeyListener(new OnKeyListener(this));
            
            SetEventHandlers();

		}	

		public void SetEventHandlers()
		{
            _prev.Click += (a,b) =>
            {
                Fragment_Textarea.Instance().Textarea().RequestFocus();

                _viewModel.scrollToPrev();

                _count.Text = _viewModel.matchOn().ToString() + " / " + _viewModel.numMatches().ToString();
            };

            // Tapping the counter steps to the next match, the same as the next arrow.
            _count.Click += (a,b) =>
            {
                Fragment_Textarea.Instance().Textarea().RequestFocus();

                _viewModel.scrollToNext();

                _count.Text = _viewModel.matchOn().ToString() + " / " + _viewModel.numMatches().ToString();
            };

            _next.Click += (a,b) =>
            {   
                Fragment_Textarea.Instance().Textarea().RequestFocus();

                _viewModel.scrollToNext();

                _count.Text = _viewModel.matchOn().ToString() + " / " + _viewModel.numMatches().ToString();
            };

			// Clears highlights left by the last search and underline spans inside the query field
			// itself, then calls Reset.
			_search.TextChanged += (a,b) => 
			{			
                _viewModel.removeHighlightedCharsInText();

                // Remove underline from prev search 
                Java.Lang.Object[] spans = _search.EditableText.GetSpans(0, _search.EditableText.Length(), Java.Lang.Class.FromType(typeof(Android.Text.Style.UnderlineSpan)));

                if(spans.Length != 0)
                {
                    for(int i = 0; i < spans.Length; i++)
                    {
                        _search.EditableText.RemoveSpan(spans[i]);
                    }
                }

                Reset();
			};
		}

        /// <summary>
        /// Clears the counter and hides the arrows only when the arrows are showing, so a counter
        /// left by a search with zero or one match stays until a later search.
        /// </summary>
        public void Reset()
        {
            if(_prev.Visibility == ViewStates.Visible)
            {
                _count.Text = "";

                _prev.Visibility = ViewStates.Invisible;
                _next.Visibility = ViewStates.Invisible;
            }                    
        }

        /// <summary>
        /// Returns the most recently constructed row, or null if none exists yet.
        /// </summary>
        public static RecyclerView_Toolbar_Search Instance()
		{
			return _instance;
		}
	}

}
