/*
 * Stores drafts in a SQLite file in the user's personal folder and provides the shared reads and
 * writes on its Draft table, leaving stash and update to platform subclasses. Construction runs
 * createDb, which creates the table on first use. Each operation opens its own connection through
 * _dbConnection and disposes it when its using block ends. Reading the stashed list also refreshes
 * _stashedCount, which NumStashed reports, and fills each draft's preview, date and time labels
 * for display.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using ruff.shared.Models;
using ruff.shared.ViewModels;
using ruff.Models;

namespace ruff.Classes
{
	public abstract class LocalDatabaseHelper : ObservableObject
	{
		/// <summary>
		/// Holds the connection from the latest method that assigns it in a using block; that block
		/// disposes it on exit, so it is only usable inside one.
		/// </summary>
		protected SQLiteConnection _db;
		
		/// <summary>
		/// Set true once createDb finds or creates the Draft table; stays false if that step threw.
		/// </summary>
		public bool _dbExists = false;
		
		/// <summary>
		/// Count from the last selectStashed call; zero until one runs.
		/// </summary>
		protected int _stashedCount = 0;
		
	    public LocalDatabaseHelper ()
	    {
		    createDb ();
	    }
	    /// <summary>
	    /// Each read opens a new connection to the same file; callers dispose it when done.
	    /// </summary>
	    protected static SQLiteConnection _dbConnection {
		    get {
			    const string sqliteFilename = "drafts.sqlite";
			    string dir = Environment.GetFolderPath (Environment.SpecialFolder.Personal);
			    string dbPath = System.IO.Path.Combine (dir, sqliteFilename);
			    return new SQLiteConnection (dbPath);
		    }
	    }
	    public void createDb ()
	    {
			try {
				using (_db = _dbConnection) {
						string sql = @"SELECT name FROM sqlite_master WHERE type='table' AND name='Draft'";
					string existsTable = _db.ExecuteScalar <string> (sql);
		    	// sqlite_master has no row for a missing table, so ExecuteScalar yields null and
		    	// the table is created; an existing table is left as it is.
		    	if (existsTable == null)
				    _db.CreateTable<Draft>();
				    
					_dbExists = true;
				}
			} catch (Exception e) {
				// Failures are not rethrown: the full exception text is appended to the view
				// model's error string, followed by a blank line.
				ViewModel.Instance ()._error += "LocalDatabaseHelper Exception!" + Environment.NewLine + e.ToString () + Environment.NewLine + Environment.NewLine;
			}
	    }
	    
	    public void insert (string content)
	    {
			Draft record = new Draft();
			// Local time is stored here, and every query orders drafts by this value.
			record.Date = System.DateTime.Now;
			record.Content = content;
			
			using (_db = _dbConnection) {
			    _db.Insert(record);
			}
	    }
	    
	    public void delete (Draft record)
	    {
			using (_db = _dbConnection) {
			    _db.Delete (record);
			}
	    }
	    
	    public Draft select ()
	    {
		    using SQLiteConnection _db = _dbConnection;
		    // Returns the newest unstashed draft; First throws InvalidOperationException when the
		    // table is empty or every draft is stashed.
		    return (from b in _db.Table<Draft> () where b.Stashed == false orderby b.Date descending select b).Select(draft => draft).First ();
	    }
	    
	    public Draft select (int id)
	    {
		    using SQLiteConnection _db = _dbConnection;
		    // Single throws when no draft has this id.
		    return _db.Table<Draft> ().Where(b => b.Id == id).Select(draft => draft).Single();
	    }
	    
	    public List<Draft> selectAll ()
	    {
		    using SQLiteConnection _db = _dbConnection;
		    return (from a in _db.Table<Draft> () orderby a.Date descending select a).Select(draft => draft).ToList ();
	    }
	    
	    public List<Draft> selectStashed ()
	    {
			try {
				using SQLiteConnection _db = _dbConnection;
				List<Draft> _Drafts = (from a in _db.Table<Draft> () where a.Stashed == true
							orderby a.Date descending select a).Select(draft => draft).ToList ();
					    
				// Counted before the labels are built, so a failure in the loop below still leaves
				// the count set.
				_stashedCount = _Drafts.Count;
				
				try {
					foreach (var _draft in _Drafts) {
						if (_draft.Content.Length == 0) {
							_draft._preview = "";
						} else if (_draft.Content.Length < 240) {
							// Drafts under 240 characters keep their whole text in the preview;
							// longer ones are cut to 239.
							_draft._preview = _draft.Content;
						} else {
							_draft._preview = _draft.Content.Substring (0, 239);
						}
						
						// Line breaks and trailing spaces are removed after the cut, so a preview
						// can end up shorter than 239 characters.
						_draft._preview = ruff.shared.Classes.Helper_String.RemoveLineBreaksTrailingSpaces (_draft._preview);
						
					    // Both dates are cut to midnight, so the difference is in calendar days: a
					    // draft from late last night gives 1 and shows Yesterday, even if it is
					    // under an hour old.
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
									    // Two to seven days back, and any future date, show the
									    // weekday name cut to three letters, such as Wed in
									    // English.
									    _draft._date = _draft.Date.ToString ("dddd").Substring (0, 3);;
								break;
						    }
					    } else {
						    _draft._date = _draft.Date.ToString ("MMMM dd");
					    }
					    
						_draft._time += _draft.Date.ToString ("h:mm tt").ToLower ();
					}
				} catch (Exception e) {
				}
				
				// An exception in the loop is swallowed, so drafts from the failing one onward are
				// returned without labels.
				return _Drafts;
			} catch (Exception e) {
				return null;
			}
	    }
	    
	    public async void unstash ()
	    {
		    try {
			    using (_db = _dbConnection) {
				    // The fresh draft is deleted, then the newest stashed draft (the one just
				    // stashed) is marked unstashed and reloaded as the current draft. No reload
				    // runs in between: with every remaining draft stashed, select() would throw.
				    _db.Delete (ViewModel.Instance ().DraftHandler().Current ());
			    }
			    
			    using (_db = _dbConnection) {
				    Draft current = (from b in _db.Table<Draft> () where b.Stashed == true orderby b.Date descending select b).First ();
				    
				    current.Stashed = false;
						
				    _db.Update (current);
			    }
			    
			    ViewModel.Instance ().reloadDb ();
		    } catch (Exception exception) {
		    }
	    }
	    
	    public abstract void stash ();
	    
	    public abstract void update ();
	    
	    /// <summary>
	    /// Each call returns a new connection, which the caller must dispose.
	    /// </summary>
	    public SQLiteConnection get_db () {
		    return _dbConnection;
	    }
	    
	    public int NumStashed () {
		    return _stashedCount;
	    }
    }
}
