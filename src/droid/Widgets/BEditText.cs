/*
 * Text field that lets the platform handle context-menu cut, copy and paste first, then runs its
 * own hooks. Copy and paste refresh the toolbar's paste, redo and undo alphas, paste also shows
 * the keyboard, and cut adds nothing.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views.InputMethods;
using Android.Widget;
using ruff.droid.Classes;

namespace ruff.droid.Widgets
{
	public class BEditText : Android.Widget.EditText
	{
		private Context context;

		public BEditText(Context context) : base(context)
		{
			this.context = context;
		}

		public BEditText(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			this.context = context;
		}

		public BEditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) 
		{
			this.context = context;
		}

		/// <summary>Called when a context menu option for the text view is selected</summary>
		/// <param name="id">The context menu item id</param>
		/// <returns>Whether the context menu item was handled or not</returns>
		public override bool OnTextContextMenuItem(int id)
		{
			try
	        {
		        // The base action runs first, so the hooks see the text and clipboard as they are
		        // after the action. Its result is returned unchanged.
		        bool consumed = base.OnTextContextMenuItem(id);
		        switch (id)
		        {
			        case Android.Resource.Id.Cut:
				        onTextCut();
				        break;

			        case Android.Resource.Id.Paste:
				        onTextPaste();
				        break;

			        case Android.Resource.Id.Copy:
				        onTextCopy();
				        break;
		        }
		        return consumed;
	        }
	        catch (Exception)
	        {
		        // Any exception, from the base call or a hook, reports the item as not handled.
		        return false;
	        }
		}

		/// <summary>On Text Cut</summary>
        public void onTextCut()
        {
		}

		/// <summary>On Text Copy</summary>
        public void onTextCopy()
        {
	        try
	        {
		        // The toolbar may not exist, in which case no alpha update happens.
		        if (droid.ViewModels.ViewModel_Toolbar_Droid.Toolbar() != null)
		        {
			        droid.ViewModels.ViewModel_Toolbar_Droid.Toolbar().UpdatePasteRedoUndoAlphas();
		        }
	        }
	        catch (Exception) { }
        }


		/// <summary>Text Paste</summary>
        public void onTextPaste()
        {
			try
	        {
		        // The keyboard is brought up after a paste, before the toolbar alphas are
		        // refreshed.
		        Helper_Keyboard.ShowKeyboard(this);

		        if (droid.ViewModels.ViewModel_Toolbar_Droid.Toolbar() != null)
		        {
			        droid.ViewModels.ViewModel_Toolbar_Droid.Toolbar().UpdatePasteRedoUndoAlphas();
		        }
	        }
	        catch (Exception) { }
        }
	}
}
