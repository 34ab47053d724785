using System;
using System.Drawing;
using System.Windows.Forms;

namespace ControlLib.ProgramInterfaces
{
    /// <summary>
    /// The macro grids of ProgInterface_3. The last row is always an empty row in which a new macro is entered
    /// (the grid's own new row, AllowUserToAddRows, shows no values under Mono and adds a row only when an edit
    /// ends in it). Rows added with Rows.Add go before that empty row; as soon as a macro (a Tag) is written into
    /// the empty row (the current cell is notified dirty, or the text of its edit box changes), a new empty row
    /// follows it; the empty row cannot be selected.
    /// </summary>
    public class MacroGrid : DataGridView
    {
        private class MacroGridRows : DataGridViewRowCollection
        {
            private readonly MacroGrid grid;

            public MacroGridRows(MacroGrid grid)
                : base(grid)
            {
                this.grid = grid;
            }

            public override int Add()
            {
                if (!grid.HasEmptyLastRow())
                    return base.Add();
                int index = Count - 1;
                base.Insert(index, 1);
                return index;
            }

            public override int Add(params object[] values)
            {
                if (!grid.HasEmptyLastRow())
                    return base.Add(values);
                int index = Count - 1;
                base.Insert(index, values);
                return index;
            }

            public void AddEmptyRow()
            {
                base.Add();
            }
        }

        protected override DataGridViewRowCollection CreateRowsInstance()
        {
            return new MacroGridRows(this);
        }

        private bool HasEmptyLastRow()
        {
            if (Rows.Count == 0)
                return false;
            foreach (DataGridViewCell c in Rows[Rows.Count - 1].Cells)
            {
                if (c.Tag != null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Adds the empty last row when there is none.
        /// </summary>
        private void EnsureEmptyLastRow()
        {
            if (ColumnCount > 0 && !HasEmptyLastRow())
                ((MacroGridRows)Rows).AddEmptyRow();
        }

        protected override void OnColumnAdded(DataGridViewColumnEventArgs e)
        {
            base.OnColumnAdded(e);
            EnsureEmptyLastRow();
        }

        protected override void OnRowsRemoved(DataGridViewRowsRemovedEventArgs e)
        {
            base.OnRowsRemoved(e);
            EnsureEmptyLastRow();
        }

        /// <summary>
        /// The Type cell (column 0) stands for its row: a click on it makes the row's macro cell (column 1,
        /// which holds the macro in its Tag) the current cell, and a double click is that cell's.
        /// </summary>
        protected override bool SetCurrentCellAddressCore(int columnIndex, int rowIndex, bool setAnchorCellAddress, bool validateCurrentCell, bool throughMouseClick)
        {
            if (throughMouseClick && columnIndex == 0 && ColumnCount > 1)
                columnIndex = 1;
            return base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);
        }

        protected override void OnCellMouseDoubleClick(DataGridViewCellMouseEventArgs e)
        {
            if (e.ColumnIndex == 0 && ColumnCount > 1)
                e = new DataGridViewCellMouseEventArgs(1, e.RowIndex, e.X, e.Y, e);
            base.OnCellMouseDoubleClick(e);
        }

        private bool cellMouseDownRaised;

        /// <summary>
        /// Raises CellMouseDown before the click moves the current cell (Mono raises it after), so that its
        /// handler clears the grids' "ignore" tags before CurrentCellChanged reads them.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            HitTestInfo hit = HitTest(e.X, e.Y);
            if (hit.Type == DataGridViewHitTestType.Cell)
            {
                Rectangle r = GetCellDisplayRectangle(hit.ColumnIndex, hit.RowIndex, false);
                base.OnCellMouseDown(new DataGridViewCellMouseEventArgs(hit.ColumnIndex, hit.RowIndex, e.X - r.X, e.Y - r.Y, e));
                cellMouseDownRaised = true;
            }
            base.OnMouseDown(e);
            cellMouseDownRaised = false;
        }

        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            if (!cellMouseDownRaised)
                base.OnCellMouseDown(e);
        }

        protected override void SetSelectedRowCore(int rowIndex, bool selected)
        {
            base.SetSelectedRowCore(rowIndex, selected && !(rowIndex == Rows.Count - 1 && HasEmptyLastRow()));
        }

        public override void NotifyCurrentCellDirty(bool dirty)
        {
            base.NotifyCurrentCellDirty(dirty);
            if (dirty)
                EnsureEmptyLastRow();
        }

        protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
        {
            e.Control.TextChanged -= new EventHandler(editingControl_TextChanged);
            e.Control.TextChanged += new EventHandler(editingControl_TextChanged);
            base.OnEditingControlShowing(e);
        }

        private void editingControl_TextChanged(object sender, EventArgs e)
        {
            EnsureEmptyLastRow();
        }
    }
}
