/*
 * Grid for picking rows. The bool column 选择 marks the chosen rows, DataValidity commits any
 * pending edit, and GridDataSource copies the ticked rows into a new table with the same columns.
 */
using System.Data;
using System.Windows.Forms;

namespace ZENLEREX.Win.UserControl
{
	/// <summary>
	/// 选择用表格：数据表的选择列勾选要取的行
	/// </summary>
	public class GridInput : DataGridView
	{
		public const string SelectColumn = "选择";

		public GridInput()
		{
			this.AllowUserToAddRows = false;
			this.AllowUserToDeleteRows = false;
		}

		//结束正在进行的编辑，使勾选写入数据表
		public bool DataValidity()
		{
			return this.EndEdit();
		}

		//勾选的行组成的新表
		public DataTable GridDataSource
		{
			get
			{
				DataTable Source = this.DataSource as DataTable ?? new DataTable();
				DataTable Selected = Source.Clone();
				foreach (DataRow Row in Source.Rows)
					if (Row[SelectColumn] is bool && (bool)Row[SelectColumn])
						Selected.ImportRow(Row);
				return Selected;
			}
		}
	}
}
