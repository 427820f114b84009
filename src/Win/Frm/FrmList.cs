/*
 * Base list form with a toolbar, a title bar holding a label named QueryCondition, and a read-only
 * grid. QueryOperation sends QueryCondition to the server code in ServerQueryOperationObjectCode
 * and shows the answer table. Only the columns listed in the style are shown, in style order and
 * with their captions. UpdateBrowseRowQueryCondition turns the current row's key into a one-row
 * condition for opening that bill.
 */
using System.Data;
using System.Windows.Forms;
using System.Xml;
using ZENLEREX.Win.Common;
using ZENLEREX.Win.UserControl;

namespace ZENLEREX.Win.Frm
{
	/// <summary>
	/// 列表窗体：工具栏、标题栏（其中 QueryCondition 部分显示查询条件）和查询表格
	/// </summary>
	public class FrmList : Form
	{
		protected ToolBar toolBarBase;
		protected ImageList imageListBase;
		protected Panel TitleBar;
		protected GridQuery gridQuery1;
		protected DataTable BrowseRowQueryCondition;		//当前行的单据条件（Name、Value）

		public string BrowseQueryConditionColumnsCode { get; set; }
		public string InputControlsStylesCode { get; set; }	//表格列的样式
		public string QueryReturnTableName { get; set; }
		public string ServerQueryOperationObjectCode { get; set; }
		public bool StateExplain { get; set; }
		public DataTable QueryCondition { get; set; }
		public DataTable QueryReturnTable { get; set; }

		public FrmList()
		{
			this.imageListBase = new ImageList();
			this.imageListBase.ImageSize = new System.Drawing.Size(1, 1);	//工具栏图片缺失，按钮只显示文字
			this.toolBarBase = new ToolBar();
			this.toolBarBase.ImageList = this.imageListBase;
			this.TitleBar = new Panel();
			this.TitleBar.Dock = DockStyle.Top;
			Label Condition = new Label();
			Condition.Name = "QueryCondition";
			Condition.Dock = DockStyle.Fill;
			this.TitleBar.Controls.Add(Condition);
			this.gridQuery1 = new GridQuery();
			this.gridQuery1.Dock = DockStyle.Fill;
			// Starts as an empty condition table, so it is never null before a row is chosen.
			this.BrowseRowQueryCondition = CommonFunction.ConditionTable();
			// WinForms docks controls in reverse order of adding, so the toolbar ends up topmost,
			// the title bar sits below it and the grid fills the rest.
			this.Controls.Add(this.gridQuery1);
			this.Controls.Add(this.TitleBar);
			this.Controls.Add(this.toolBarBase);
			this.KeyPreview = true;
		}

		//按 QueryCondition 查询，结果按样式的列显示在表格中
		public void QueryOperation()
		{
			DataSet Answer;
			// A null QueryCondition is allowed; the request then carries no condition table.
			if (!CommonFunction.ServerOperation(ServerQueryOperationObjectCode, QueryCondition, out Answer))
			{
				MessageWindow.Show(Answer.Tables["Exception"].Rows[0]["Message"].ToString(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}
			QueryReturnTable = Answer.Tables[QueryReturnTableName];
			gridQuery1.DataSource = QueryReturnTable;
			// Every column is hidden first, so answer columns that the style does not list stay
			// hidden.
			foreach (DataGridViewColumn Column in gridQuery1.Columns)
				Column.Visible = false;
			int Index = 0;
			foreach (XmlElement Field in InputStyle.Fields(InputControlsStylesCode))
				if (gridQuery1.Columns.Contains(Field.GetAttribute("Name")))
				{
					DataGridViewColumn Column = gridQuery1.Columns[Field.GetAttribute("Name")];
					Column.HeaderText = Field.GetAttribute("Caption");
					// A listed column shows unless Visible is exactly "false". For example, style
					// fields A, X and B, where X is not in the answer, give A display index 0 and
					// B display index 1.
					Column.Visible = Field.GetAttribute("Visible") != "false";
					Column.DisplayIndex = Index++;
				}
		}

		//当前行的单据标识作为浏览条件
		public void UpdateBrowseRowQueryCondition()
		{
			// GridQuery numbers rows from 1 and its indexer subtracts one, so this reads the key
			// of the current data row.
			BrowseRowQueryCondition = CommonFunction.ConditionTable(BrowseQueryConditionColumnsCode,
				gridQuery1[gridQuery1.Row, BrowseQueryConditionColumnsCode].ToString());
		}
	}
}
