/*
 * Android subclass of the draft store that links the Draft table to the app's text area, where
 * drafts are kept as HTML made by Html.ToHtml. stash has two paths: it writes back a draft being
 * viewed through sniffing and reloads the current one, or it archives the current draft and starts
 * a new one. stashThenFetch and trashThenFetch replace the current draft with a chosen stashed
 * one. update saves the text area into the current draft unless a fetch happened within the last
 * second. exportPlainText joins all drafts into one text, and selectStashed builds list labels
 * with the Android time format.
 */
using Android.Content;
using Android.Text;
using ruff.shared.Models;
using ruff.shared.ViewModels;
using ruff.droid.Strings;
using ruff.droid.ViewModels;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Runtime;
using ruff.shared.Classes;
using Html = Android.Text.Html;

namespace ruff.Classes
{
    public class LocalDatabaseHelper_Droid : LocalDatabaseHelper
    {
        public LocalDatabaseHelper_Droid ()
        {

        }
	    
	    public string exportPlainText () {
	    	try {
				using SQLiteConnection _db = _dbConnection;
				// All drafts, stashed or not, newest first.
				List<Draft> _Drafts = (from a in _db.Table<Draft> () orderby a.Date descending select a).ToList ();
	    		string text = "";
				
				int i = 1;
				
				foreach (Draft draft in _Drafts) {
					// A draft that throws is left out of the text, and i is then not advanced.
					try {
						// The newest draft gets the current time in its header; every other draft
						// gets its own saved time.
						if (i == 1) {
							text += draft.Date.ToString ("MMMM dd") + " " + ruff.droid.Strings.str_Time.time (DateTime.Now) + "\n—\n";
						} else {
							text += draft.Date.ToString ("MMMM dd") + " " + ruff.droid.Strings.str_Time.time (draft.Date) + "\n—\n";
						}
						
						// Stored HTML is rendered back to text, and concatenation takes the string
						// form of the result.
						text += Html.FromHtml (draft.Content);
						
						// EOF follows the last draft; between drafts comes a bone line with blank
						// lines around it.
						if (i == _Drafts.Count ()) {
							text += "\n\nEOF";
						} else {
							text += "\n🦴\n\n\n";
						}

						i++;
					} catch (Exception exception) {
					}
				}
				
				return text;
			} catch (Exception exception) {
				return "";
			}
	    }
	    
	    public override async void stash () {
	    	try {
				using (_db = _dbConnection) {
					var shared = ViewModel.Instance ();
					var fragment = Fragment_Textarea.Instance ();
					var local = ViewModel_Droid.Instance ();
					var activity = Activity_Main.Instance ();
					
					// While sniffing, the edited text goes back into the sniffed draft and nothing
					// is stashed.
					if (shared.IsSniffing ()) {
						Draft sniffed = shared.Sniffing ();
						
						sniffed.Content = Html.ToHtml (new SpannableString(fragment.Textarea ().EditableText));
						
						_db.Update (sniffed);
						
						local.UnsetSniffing ();
						
						await Task.Delay (100);
					
						String content = shared.Draft ().Content;
						
						// Content without a leading '<' is taken as plain text and converted to
						// HTML first, so both forms go through FromHtml the same way.
						if (!content.StartsWith ('<')) {
							content = Html.ToHtml (new SpannableString(content));
						}
						
						var formatted = new SpannableStringBuilder (Html.FromHtml (content));
						
						// Marking a fetch now makes update skip saving for the next second, so
						// refilling the text area below is not written back to a draft.
						Fragment_Textarea.TextWatcher._lastFetch = DateTime.Now;
						
						activity.Content ().Textarea ().Text = "";
						
						activity.Content ().Textarea ().EditableText.Append (formatted);
						
						local.reloadDb ();
						
						return;
					}
					
					Draft record = shared.Draft ();
					
					// The current draft is stashed with the time now, which puts it first among
					// the stashed drafts in date order.
					record.Stashed = true;
					record.Date = DateTime.Now;
					
					_db.Update (record);
					
					await Task.Delay (100);
					
					// The setting decides whether the new current draft starts empty or as a copy
					// of the stashed text.
					if (Settings.Instance ().ClearTextPostStash ()) {
						insert ("");
					} else {
						insert (record.Content);
					}
					
					local.reloadDb ();
					
					if (Settings.Instance ().ClearTextPostStash ()) {
						fragment.Textarea ().Text = "";
					}
				}
			} catch (Exception exception) {
			}
	    }
	    
	    public void stashThenFetch (int id) {
	    	using (_db = _dbConnection) {
				Draft Current = ruff.shared.ViewModels.ViewModel.Instance ().Draft ();
				
				// The text area is saved into the current draft before it is stashed, so unsaved
				// edits are kept.
				Current.Content = Html.ToHtml (new SpannableString(Fragment_Textarea.Instance ().Textarea ().EditableText));
				Current.Stashed = true;
				Current.Date = System.DateTime.Now;
				
				_db.Update (Current);

				// Single throws when id is missing, and nothing here catches it, so by then the
				// current draft has already been stashed.
				Draft selected = (from draft in _db.Table<Draft>() where draft.Id == id select draft).Single();
				
				// Unstashing the chosen draft lets the reload below treat it as the current draft.
				selected.Stashed = false;
				
				_db.Update (selected);
				
				ViewModel_Droid.Instance ().reloadDb ();
			}
	    }
	    
	    public void trashThenFetch (int id) {
	    	using (_db = _dbConnection) {
				Draft Current = ruff.shared.ViewModels.ViewModel.Instance ().Draft ();
				
				// The current draft is deleted without saving the text area.
				_db.Delete (Current);

				Draft selected = (from draft in _db.Table<Draft>() where draft.Id == id select draft).Single();
				
				selected.Stashed = false;
				
				_db.Update (selected);
				
				ViewModel_Droid.Instance ().reloadDb ();
			}
	    }
	    
        public override void update ()
        {
        	try {
				// Nothing is saved while a sniff is being prepared or the text area is read-only.
				if (ViewModel.Instance ().IsPreppingSniff () || Fragment_Textarea.Instance().IsReadOnly ()) {
					return;
				}
			
				DateTime now = DateTime.Now;
				
				// Saves run only more than 1000 ms after the last fetch: an edit 400 ms after
				// stash sets _lastFetch is dropped, while one at 1500 ms is saved.
				if (now.Subtract (Fragment_Textarea.TextWatcher._lastFetch).TotalMilliseconds > 1000) {
		         	using (_db = _dbConnection) {
						Draft Current = ViewModel.Instance ().DraftHandler().Current ();
		
						Current.Content = Html.ToHtml (new SpannableString(Fragment_Textarea.Instance ().Textarea ().EditableText));
								
						_db.Update (Current);
					}
				}
			} catch (Exception exception) {
			}
        }
        
        /// <summary>
        /// Works like the base method, but the time label comes from str_Time.time. It is declared
        /// without override, so it runs only when called through this class's type.
        /// </summary>
        public List<Draft> selectStashed () {
        	try {
				using SQLiteConnection _db = _dbConnection;
				List<Draft> _Drafts = (from a in _db.Table<Draft> () where a.Stashed == true orderby a.Date descending select a).ToList ();
				
				_stashedCount = _Drafts.Count;
				
				try {
					foreach (var _draft in _Drafts) {
						// Previews are cut to at most 239 characters; a shorter one is kept
						// whole, so a 10-character draft shows 10.
						if (_draft.Content.Length == 0) {
							_draft._preview = "";
						} else if (_draft.Content.Length < 240) {
							_draft._preview = _draft.Content;
						} else {
							_draft._preview = _draft.Content.Substring (0, 239);
						}
						
						_draft._preview = Helper_String.RemoveLineBreaksTrailingSpaces (_draft._preview);
						
					    var now = DateTime.Now.Date;
					    var diff = now.Subtract (_draft.Date.Date);
					    int days = diff.Days;
					    
					    if (days <= 7) {
						    switch (days) {
							    case 0:
								    _draft._date = "Today";
								break;
							    case 1:
								    _draft._date = "Yesterday";
								break;
							    default:
									    _draft._date = _draft.Date.ToString ("dddd").Substring (0, 3);;
								break;
						    }
					    } else {
						    _draft._date = _draft.Date.ToString ("MMMM dd");
					    }
					    
						_draft._time += ruff.droid.Strings.str_Time.time (_draft.Date);
					}
				} catch (Exception exception) {
				}
				
				return _Drafts;
			} catch (Exception exception) {
				return null;
			}
        }
    }
}
