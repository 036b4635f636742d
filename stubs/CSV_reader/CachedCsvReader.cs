// Stand-in for CSV_reader.Csv.CachedCsvReader (a caching CSV reader that a DataGrid binds to).
// It reads every record into a DataTable at once; the grid binds to that table's view, so the
// rows stay after Dispose, which only releases the reader.
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;

namespace CSV_reader.Csv
{
    /// <summary>
    /// Reads delimited records, one a line (empty lines skipped; the callers' numbers need no quoting),
    /// and serves them as a bindable list: one column per field, named "Column0".. or after the header.
    /// </summary>
    public class CachedCsvReader : IListSource, IDisposable
    {
        private TextReader _reader;
        private readonly DataTable _table = new DataTable("Csv");

        public CachedCsvReader(TextReader reader, bool hasHeaders, char delimiter)
        {
            _reader = reader;
            string[] records = reader.ReadToEnd().Replace("\r", "").Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            for (int r = 0; r < records.Length; r++)
            {
                string[] fields = records[r].Split(delimiter);
                if (hasHeaders && r == 0)
                {
                    foreach (string name in fields) _table.Columns.Add(name);
                    continue;
                }
                while (_table.Columns.Count < fields.Length)
                {
                    _table.Columns.Add("Column" + _table.Columns.Count);
                }
                _table.Rows.Add(fields);
            }
        }

        public bool ContainsListCollection
        {
            get { return false; }
        }

        public IList GetList()
        {
            return _table.DefaultView;
        }

        /// <summary>
        /// Releases the reader; the cached rows stay bound.
        /// </summary>
        public void Dispose()
        {
            if (_reader != null) _reader.Dispose();
            _reader = null;
        }
    }
}
