/*
 * Read-only grid with full-row selection that numbers data rows from 1, with row 0 as the header.
 * Rows reports the count plus one, with Fixed set to 1. Row is the current cell's row plus one,
 * and the indexer subtracts one before reading a column of the bound DataRowView.
 */
using System.Data;
using System.Windows.Forms;

namespace ZENLEREX.Win.UserControl
{
	/// <summary>
	/// 查询表格：行号含一行表头（Rows.Fixed 为 1），Row 为当前行，this[行, 列名] 为数据表中的值
	/// </summary>
	public class GridQuery : DataGridView
	{
		public GridQuery()
		{
			this.AllowUserToAddRows = false;
			this.AllowUserToDeleteRows = false;
			this.ReadOnly = true;
			this.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
		}

		public new GridQueryRows Rows
		{
			// A new object on each read; for example, 5 data rows give Count 6.
			get { return new GridQueryRows(base.Rows.Count + 1); }
		}

		//当前行，没有时为表头行 0
		public int Row
		{
			get { return this.CurrentCell == null ? 0 : this.CurrentCell.RowIndex + 1; }
		}

		public object this[int Row, string Column]
		{
			get { return ((DataRowView)base.Rows[Row - 1].DataBoundItem)[Column]; }
		}
	}

	/// <summary>
	/// 查询表格的行数（含表头）和表头行数
	/// </summary>
	public class GridQueryRows
	{
		public readonly int Count;
		public readonly int Fixed = 1;

		public GridQueryRows(int Count)
		{
			this.Count = Count;
		}
	}
}
