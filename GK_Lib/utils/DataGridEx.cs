using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace GK_Lib.utils
{
    public delegate void SelectionEvent(object sender, SelectionEventArgs e);

    /// <summary>
    /// The cell the user tapped and its value.
    /// </summary>
    public class SelectionEventArgs : EventArgs
    {
        public SelectionEventArgs(int row, int column, object cellValue)
        {
            Row = row;
            Column = column;
            CellValue = cellValue;
        }

        public int Row { get; private set; }
        public int Column { get; private set; }
        public object CellValue { get; private set; }
    }

    /// <summary>
    /// A read-only grid with one column style per header (headers may hold several lines split by
    /// "\n") that reports every tap on a cell through CellSelected. Cells never enter edit mode.
    /// </summary>
    public class DataGridEx : DataGrid
    {
        private DataGridTableStyle _style;
        private DataGridCell? _pendingCell;

        public event SelectionEvent CellSelected;

        public DataGridEx()
        {
            ReadOnly = true;
            CaptionVisible = false;
            ParentRowsVisible = false;
            RowHeadersVisible = false;
        }

        /// <summary>High-resolution screen: taller rows, easier to tap.</summary>
        public bool HiRes { get; set; }

        /// <summary>
        /// Styles the currently bound list: column i shows the list's i-th property under header[i],
        /// widths[i] pixels wide.
        /// </summary>
        public void SetColumnStyles(string[] header, int[] widths)
        {
            object list = DataSource is IListSource ? ((IListSource)DataSource).GetList() : DataSource;
            ITypedList typed = (ITypedList)list;
            PropertyDescriptorCollection props = typed.GetItemProperties(null);
            int lines = 1;
            foreach (string h in header)
            {
                lines = Math.Max(lines, h.Split('\n').Length);
            }

            DataGridTableStyle style = new DataGridTableStyle();
            style.MappingName = typed.GetListName(null);
            style.AllowSorting = false;
            style.ReadOnly = true;
            style.RowHeadersVisible = false;
            style.PreferredRowHeight = Font.Height + (HiRes ? 12 : 4);
            // The grid makes its header row one header-font line high, and draws the text on a
            // single line. A font as many times larger as the header has lines gives the room;
            // its text is drawn invisible and OnPaint writes the lines in the grid's font.
            style.HeaderFont = new Font(Font.FontFamily, Font.Size * lines, Font.Style);
            style.HeaderForeColor = style.HeaderBackColor;
            for (int i = 0; i < header.Length; i++)
            {
                DataGridTextBoxColumn column = new ReadOnlyColumn();
                column.MappingName = props[i].Name;
                column.HeaderText = header[i];
                column.Width = widths[i];
                style.GridColumnStyles.Add(column);
            }
            TableStyles.Clear();
            TableStyles.Add(style);
            _style = style;
        }

        /// <summary>
        /// Binds the table and styles its columns; rows added to it later show up.
        /// </summary>
        public void SetColumnStyles(string[] header, int[] widths, DataTable table)
        {
            DataSource = table;
            SetColumnStyles(header, widths);
        }

        /// <summary>Unselects every selected row.</summary>
        public void ClearSelection()
        {
            ResetSelection();
        }

        /// <summary>
        /// Selects the row and makes (row, column) the current cell. Before the grid has a window
        /// this waits until it gets one.
        /// </summary>
        public void RowSelect(int row, int column)
        {
            if (!IsHandleCreated)
            {
                _pendingCell = new DataGridCell(row, column);
                return;
            }
            CurrentCell = new DataGridCell(row, column);
            Select(row);
        }

        public int GetCurrentRowIndex()
        {
            return CurrentRowIndex;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Mono's grid misses the first row added to an empty bound table; binding again recounts.
            object source = DataSource;
            DataSource = null;
            DataSource = source;
            if (_pendingCell.HasValue)
            {
                DataGridCell cell = _pendingCell.Value;
                _pendingCell = null;
                RowSelect(cell.RowNumber, cell.ColumnNumber);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            HitTestInfo hit = HitTest(e.X, e.Y);
            if (e.Button == MouseButtons.Left && hit.Type == HitTestType.Cell && CellSelected != null)
            {
                CellSelected(this, new SelectionEventArgs(hit.Row, hit.Column, this[hit.Row, hit.Column]));
                // The handler may change cells; Mono repaints only part of a changed row.
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_style == null || !ColumnHeadersVisible)
            {
                return;
            }
            // The header row starts at the top (no caption, no parent rows).
            int height = _style.HeaderFont.Height + 6;
            int x = HorizScrollBar.Visible ? -HorizScrollBar.Value : 0;
            using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
            using (Brush brush = new SolidBrush(HeaderForeColor))
            {
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.Character;
                foreach (DataGridColumnStyle column in _style.GridColumnStyles)
                {
                    e.Graphics.DrawString(column.HeaderText, Font, brush, new Rectangle(x + 2, 0, column.Width - 2, height), format);
                    x += column.Width;
                }
            }
        }

        /// <summary>A text column that never shows its edit box.</summary>
        private class ReadOnlyColumn : DataGridTextBoxColumn
        {
            protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string displayText, bool cellIsVisible)
            {
            }
        }
    }
}
