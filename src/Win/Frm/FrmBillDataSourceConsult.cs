/*
 * Base form for picking rows from source bills. The input style builds condition fields, and Query
 * sends them to the server code in ServerQueryOperationObjectCode. The answer table is shown in
 * the grid named by GridName, with a leading tick column, and only that column can be edited. The
 * select-all and clear-all buttons set that column on every row, and Cancel closes the form.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ZENLEREX.Win.Common;
using ZENLEREX.Win.UserControl;

namespace ZENLEREX.Win.Frm
{
	/// <summary>
	/// 引用单据窗体：按条件查询来源单据，在表格中勾选，确定后由 SelectData 交给调用的单据（取消时为 null）
	/// </summary>
	public class FrmBillDataSourceConsult : Form
	{
		protected Button QueryButton;
		protected Button AllSelectButton;
		protected Button AllClearButton;
		protected Button OkButton;
		protected Button CancelOperationButton;
		protected GridInput gridQuery1;

		public string GridName { get; set; }
		public DataSet SelectData { get; set; }
		public string QueryReturnTableName { get; set; }
		public string ServerQueryOperationObjectCode { get; set; }

		public FrmBillDataSourceConsult()
		{
			//下列布局按此客户区大小画出；先设好，锚定的控件才不随引用窗体再设的大小移出窗体
			this.ClientSize = new System.Drawing.Size(592, 325);
			this.QueryButton = NewButton("查询", 0);
			this.AllSelectButton = NewButton("全选", 1);
			this.AllClearButton = NewButton("全清", 2);
			this.OkButton = NewButton("确定", 3);
			this.CancelOperationButton = NewButton("取消", 4);
			this.gridQuery1 = new GridInput();
			this.gridQuery1.Name = "gridQuery1";
			this.gridQuery1.SetBounds(10, 70, 570, 210);
			// Anchored on all sides, the grid stretches with the form while the bottom-anchored
			// buttons stay beneath it.
			this.gridQuery1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.Controls.Add(this.gridQuery1);
			this.QueryButton.Click += new EventHandler(QueryButton_Click);
			this.AllSelectButton.Click += delegate { SelectAll(true); };
			this.AllClearButton.Click += delegate { SelectAll(false); };
			this.CancelOperationButton.Click += delegate { this.Close(); };
		}

		private Button NewButton(string Text, int Index)
		{
			Button NewOne = new Button();
			NewOne.Text = Text;
			// Buttons sit in one row at y = 290, 90 pixels apart; for example, index 3 (确定) starts
			// at x = 280.
			NewOne.SetBounds(10 + Index * 90, 290, 80, 26);
			NewOne.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.Controls.Add(NewOne);
			return NewOne;
		}

		//设置样式即建立其条件输入控件
		public string InputTextStylesCode
		{
			// Condition fields start at y = 10. At the initial 592-pixel width two fit per row
			// (592 / 220), and a third row at y = 66 would reach into the grid at y = 70.
			set { InputStyle.CreateControls(this, value, 10); }
		}

		public Control FindControl(string Name)
		{
			Control[] Found = this.Controls.Find(Name, true);
			return Found.Length > 0 ? Found[0] : null;
		}

		//按条件查询来源单据，表格前加选择列
		private void QueryButton_Click(object sender, EventArgs e)
		{
			DataTable Condition;
			string Title;
			DataSet Answer;
			// CreateCondition has already reported invalid input, so this only returns.
			if (!InputStyle.CreateCondition(this, out Condition, out Title))
				return;
			if (!CommonFunction.ServerOperation(ServerQueryOperationObjectCode, Condition, out Answer))
			{
				MessageWindow.Show(Answer.Tables["Exception"].Rows[0]["Message"].ToString(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}
			DataTable Source = Answer.Tables[QueryReturnTableName];
			// A bool column is inserted first and set to false on each row, so every row starts
			// unticked.
			Source.Columns.Add(GridInput.SelectColumn, typeof(bool)).SetOrdinal(0);
			foreach (DataRow Row in Source.Rows)
				Row[GridInput.SelectColumn] = false;
			// The grid is found by GridName, not through the gridQuery1 field, so GridName must
			// name a GridInput on this form.
			GridInput Grid = (GridInput)FindControl(GridName);
			Grid.DataSource = Source;
			foreach (DataGridViewColumn Column in Grid.Columns)
				Column.ReadOnly = Column.Name != GridInput.SelectColumn;
		}

		private void SelectAll(bool Selected)
		{
			GridInput Grid = (GridInput)FindControl(GridName);
			// Commits a tick box that is still being edited before every row is set.
			Grid.DataValidity();
			// Does nothing before the first query, while the grid has no data table.
			if (Grid.DataSource is DataTable)
				foreach (DataRow Row in ((DataTable)Grid.DataSource).Rows)
					Row[GridInput.SelectColumn] = Selected;
		}
	}
}
