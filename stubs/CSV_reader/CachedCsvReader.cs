// Stand-in for CSV_reader.Csv.CachedCsvReader (a caching CSV reader that a DataGrid binds to).
// It reads every record into a DataTable at once; the grid binds to that table's view, so the
// rows stay after Dispose, which only releases the reader.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;

namespace CSV_reader.Csv
{
    /// <summary>
    /// Reads delimited records (fields may be quoted, with "" for a quote) and serves them as a
    /// bindable list: one column per field, named "Column0".. or after the header record.
    /// </summary>
    public class CachedCsvReader : IListSource, IDisposable
    {
        private TextReader _reader;
        private readonly DataTable _table = new DataTable("Csv");

        public CachedCsvReader(TextReader reader, bool hasHeaders, char delimiter)
        {
            _reader = reader;
            List<string[]> records = ReadRecords(reader.ReadToEnd(), delimiter);
            int start = 0;
            if (hasHeaders && records.Count > 0)
            {
                foreach (string name in records[0]) _table.Columns.Add(name);
                start = 1;
            }
            for (int r = start; r < records.Count; r++)
            {
                string[] fields = records[r];
                while (_table.Columns.Count < fields.Length)
                {
                    _table.Columns.Add("Column" + _table.Columns.Count);
                }
                _table.Rows.Add(fields);
            }
        }

        /// <summary>
        /// Splits text into records of fields. Empty lines are skipped.
        /// </summary>
        private static List<string[]> ReadRecords(string text, char delimiter)
        {
            List<string[]> records = new List<string[]>();
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            bool any = false;
            for (int i = 0; i <= text.Length; i++)
            {
                char c = i < text.Length ? text[i] : '\n';
                if (quoted && i < text.Length)
                {
                    if (c != '"')
                    {
                        field.Append(c);
                    }
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append(c);
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else if (c == '"' && field.Length == 0)
                {
                    quoted = any = true;
                }
                else if (c == delimiter)
                {
                    fields.Add(field.ToString());
                    field.Length = 0;
                    any = true;
                }
                else if (c == '\n')
                {
                    if (any || field.Length > 0)
                    {
                        fields.Add(field.ToString());
                        records.Add(fields.ToArray());
                    }
                    fields.Clear();
                    field.Length = 0;
                    any = false;
                }
                else if (c != '\r')
                {
                    field.Append(c);
                }
            }
            return records;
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
