using System;
using SQLite;

namespace ruff.shared.Models
{
    /// <summary>
    /// A draft: a row of the Draft table. The underscored fields are for display only and are not
    /// stored, since sqlite-net maps properties alone.
    /// </summary>
    public class Draft
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Content { get; set; }
        public DateTime Date { get; set; }
        public bool Stashed { get; set; }

        public string _preview;
        public string _date;
        public string _time;
    }
}
