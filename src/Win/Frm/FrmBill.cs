/*
 * Base form for a single bill. An XML input style builds its fields, and the operation state
 * (browse, add or update) decides which of them can be edited. Query, save, delete and check take
 * their server operation code from the caller. Paging runs over QueryData, a table of bill keys,
 * while QueryCondition holds one Name/Value row naming the current bill. The page methods only
 * move that condition, so the caller must run the query afterwards to load the bill. LoadedData
 * keeps the last bill shown, so edits can be undone.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ZENLEREX.Win.Common;
using ZENLEREX.Win.UserControl;

namespace ZENLEREX.Win.Frm
{
	/// <summary>
	/// 单据窗体：工具栏，按输入样式建立的输入控件，单据的查询、保存、删除、审核、取号和翻页
	/// </summary>
	public class FrmBill : Form
	{
		protected ToolBar toolBarBase;
		protected ImageList imageListBase;
		private string sInputTextStylesCode;
		/// <summary>
		/// Starts in browse state, so fields built by InputTextStylesCode stay read-only until
		/// OperationState is changed.
		/// </summary>
		private int iOperationState = (int)OperationStateSetting.BrowseState;
		/// <summary>
		/// Set only when the form's own bill is shown, not for a copy or a reference, and cleared
		/// after a delete.
		/// </summary>
		private DataSet LoadedData;		//最近一次载入的单据
		/// <summary>
		/// Compared on leave to tell whether the user really changed the text.
		/// </summary>
		private string EnterText;		//输入框获得焦点时的文字

		public event EventHandler OperationStateChange;
		public event EventHandler InputTextTextChangedLeave;

		public string BillCodeObjectCode { get; set; }
		public string BillIDObjectCode { get; set; }
		public string BillIdNumberCode { get; set; }
		public string CheckObjectCode { get; set; }
		public string GetKyYearPeriodDateObjectCode { get; set; }
		public string QueryConditionObjectCode { get; set; }
		public string QueryConditionComObjectCode { get; set; }
		public string ServerAbandonCheckOperationObjectCode { get; set; }
		public string ServerCheckOperationObjectCode { get; set; }
		public string ServerDelOperationObjectCode { get; set; }
		public string ServerInsertOperationObjectCode { get; set; }
		public string ServerQueryOperationObjectCode { get; set; }
		public string ServerUpdateOperationObjectCode { get; set; }
		public bool Copy { get; set; }						//以复制模式运行
		public DataTable QueryCondition { get; set; }		//当前单据的条件（Name、Value）
		public DataTable QueryData { get; set; }			//翻页的单据

		public FrmBill()
		{
			this.imageListBase = new ImageList();
			this.imageListBase.ImageSize = new System.Drawing.Size(1, 1);	//工具栏图片缺失，按钮只显示文字
			this.toolBarBase = new ToolBar();
			this.toolBarBase.ImageList = this.imageListBase;
			this.Controls.Add(this.toolBarBase);
			// Lets the form's key handlers see key presses before the focused field does.
			this.KeyPreview = true;
		}

		public string MainTableName
		{
			get { return "MainTable"; }
		}

		//设置样式即建立其输入控件
		public string InputTextStylesCode
		{
			get { return sInputTextStylesCode; }
			set
			{
				sInputTextStylesCode = value;
				InputStyle.CreateControls(this, value, 50);
				// Only text boxes get the enter and leave handlers, so combo boxes are never
				// format-checked or looked up on leave.
				foreach (Control Input in InputStyle.Inputs(this))
					if (Input is MyInputText)
					{
						Input.Enter += new EventHandler(InputText_Enter);
						Input.Leave += new EventHandler(InputText_Leave);
					}
				// Applies the current state at once, so new fields are read-only while browsing.
				SetInputState();
			}
		}

		//进入新增状态时字段取默认值；各状态设定可输入的字段，然后引发 OperationStateChange
		public int OperationState
		{
			get { return iOperationState; }
			set
			{
				iOperationState = value;
				// Defaults are set before SetInputState and before the event is raised, so
				// OperationStateChange handlers already see the default values.
				if (value == (int)OperationStateSetting.InputAdd)
					foreach (Control Input in InputStyle.Inputs(this))
						InputStyle.SetDefault(Input);
				SetInputState();
				if (OperationStateChange != null)
					OperationStateChange(this, EventArgs.Empty);
			}
		}

		//浏览状态不可输入；输入状态下样式中非只读的字段可输入
		private void SetInputState()
		{
			foreach (Control Input in InputStyle.Inputs(this))
			{
				// ReadOnly must be exactly "true"; any other value, or no attribute, leaves the
				// field editable in an input state. Text boxes use ReadOnly, while combo boxes
				// have no such property and are disabled instead.
				bool Editable = iOperationState != (int)OperationStateSetting.BrowseState && InputStyle.Attribute(Input, "ReadOnly") != "true";
				if (Input is MyInputText)
					((MyInputText)Input).ReadOnly = !Editable;
				else
					Input.Enabled = Editable;
			}
		}

		private void InputText_Enter(object sender, EventArgs e)
		{
			EnterText = ((Control)sender).Text;
		}

		//文字改变后离开：数字字段须为数字；参照字段按代码取参照行，填入同名字段。有误时提示并恢复原文字
		private void InputText_Leave(object sender, EventArgs e)
		{
			MyInputText Input = (MyInputText)sender;
			// Read-only fields and unchanged text skip every check, so leaving a field without
			// editing it never calls the server.
			if (Input.ReadOnly || Input.Text == EnterText)
				return;
			// Required is false here: an empty field is accepted while typing and is only rejected
			// later by BillDataValidity.
			string Message = InputStyle.Check(Input, false);
			DataSet CodeDs = null;
			// The lookup runs only when the format check passed, the field names a Lookup code
			// table and the text is not blank. A failed lookup turns the server's message into the
			// one shown below.
			if (Message == null && InputStyle.Attribute(Input, "Lookup") != "" && Input.Text.Trim() != ""
				&& !CommonFunction.ServerOperation("Sys_CodeQuery", CommonFunction.ConditionTable("Table", InputStyle.Attribute(Input, "Lookup"), "Code", Input.Text.Trim()), out CodeDs))
				Message = CodeDs.Tables["Exception"].Rows[0]["Message"].ToString();
			if (Message != null)
			{
				// The text is restored before the message box appears, so the rejected value does
				// not stay in the field.
				Input.Text = EnterText;
				MessageWindow.Show(Message, StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}
			if (CodeDs != null)
				FillInputs(CodeDs.Tables[0].Rows[0], false);
			// Raised only for a change that passed every check, with the field as sender.
			if (InputTextTextChangedLeave != null)
				InputTextTextChangedLeave(Input, e);
		}

		public Control FindControl(string Name)
		{
			// Searches nested controls too, and returns the first control with that name, or null.
			Control[] Found = this.Controls.Find(Name, true);
			return Found.Length > 0 ? Found[0] : null;
		}

		//把行中各列填入同名字段；Keep 为真时保留本单据的标识、编号和日期字段
		private void FillInputs(DataRow Row, bool Keep)
		{
			// With Keep set, the ID, code and date fields named by the ObjectCode properties are
			// left alone; a property that was never set is null and matches no field.
			foreach (Control Input in InputStyle.Inputs(this))
				if (Row.Table.Columns.Contains(Input.Name)
					&& !(Keep && (Input.Name == BillIDObjectCode || Input.Name == BillCodeObjectCode || Input.Name == GetKyYearPeriodDateObjectCode)))
					InputStyle.SetValue(Input, Row[Input.Name].ToString());
		}

		//显示单据数据；复制模式或引用时只填入数据中有的字段，保留本单据的标识、编号和日期
		public void BillBrowseData(DataSet Data, bool Refer)
		{
			// Copies and references are not remembered, so BillInputControlResume goes back to the
			// form's own bill, not to the source.
			if (!Copy && !Refer)
				LoadedData = Data;
			FillInputs(Data.Tables[MainTableName].Rows[0], Copy || Refer);
		}

		//恢复为最近载入的单据，未载入时为默认值
		public void BillInputControlResume()
		{
			if (LoadedData != null)
				FillInputs(LoadedData.Tables[MainTableName].Rows[0], false);
			else
				foreach (Control Input in InputStyle.Inputs(this))
					InputStyle.SetDefault(Input);
		}

		public bool BillDataValidity()
		{
			return InputStyle.Validity(this);
		}

		//单据数据：MainTable 一行，列为各字段
		public DataSet GetBillData
		{
			get
			{
				DataTable Main = new DataTable(MainTableName);
				foreach (Control Input in InputStyle.Inputs(this))
					Main.Columns.Add(Input.Name);
				DataRow Row = Main.Rows.Add();
				// Every column is text, in style order. A combo box gives its selected code, or an
				// empty string when nothing is selected. Each read builds a new DataSet.
				foreach (Control Input in InputStyle.Inputs(this))
					Row[Input.Name] = InputStyle.Value(Input);
				DataSet Data = new DataSet();
				Data.Tables.Add(Main);
				return Data;
			}
		}

		//按 QueryCondition 查询单据；没有条件时返回 false，Data 为 null
		public bool QueryOperation(string OperationCode, out DataSet Data)
		{
			Data = null;
			// Short-circuits, so no server call is made when there is no condition.
			return QueryCondition != null && CommonFunction.ServerOperation(OperationCode, QueryCondition, out Data);
		}

		//保存单据；新增后 QueryCondition 指向新单据，新单据加入 QueryData
		public bool SaveOperation(string OperationCode, DataSet Data, out DataSet Answer)
		{
			if (!CommonFunction.ServerOperation(OperationCode, Data, out Answer))
				return false;
			// Only a new bill joins the paging list. Its key is read from the data just sent, so
			// that field must be filled before saving. For example, saving NoteID 17 sets
			// QueryCondition to the single row (NoteID, 17) and appends 17 to QueryData.
			if (iOperationState == (int)OperationStateSetting.InputAdd && !string.IsNullOrEmpty(QueryConditionObjectCode))
			{
				string BillId = Data.Tables[MainTableName].Rows[0][QueryConditionObjectCode].ToString();
				QueryCondition = CommonFunction.ConditionTable(QueryConditionObjectCode, BillId);
				// A form opened without paging data gets a one-column key table here, so the new
				// bill can still be paged to.
				if (QueryData == null)
				{
					QueryData = new DataTable();
					QueryData.Columns.Add(QueryConditionObjectCode);
				}
				DataRow Row = QueryData.NewRow();
				Row[QueryConditionObjectCode] = BillId;
				QueryData.Rows.Add(Row);
			}
			return true;
		}

		//删除当前单据；单据离开 QueryData，QueryCondition 移到相邻的单据，没有时为 null
		public bool DeleteOperation(string OperationCode, ref DataSet Answer)
		{
			// The server receives the current QueryCondition as the bill to delete.
			if (!CommonFunction.ServerOperation(OperationCode, QueryCondition, out Answer))
				return false;
			LoadedData = null;
			// The position must be found before QueryCondition is cleared, because QueryIndex
			// matches on it.
			int Index = QueryIndex();
			QueryCondition = null;
			if (Index >= 0)
			{
				QueryData.Rows.RemoveAt(Index);
				// Moves to the bill that took the deleted one's place, or to the new last bill.
				// For example, deleting index 2 of 3 rows leaves 2 rows and moves to index 1. When
				// the list becomes empty, MoveTo(-1) fails and QueryCondition stays null.
				MoveTo(Math.Min(Index, QueryData.Rows.Count - 1));
			}
			return true;
		}

		public bool CheckOperation(string OperationCode, DataTable Condition, ref DataSet Answer)
		{
			return CommonFunction.ServerOperation(OperationCode, Condition, out Answer);
		}

		//取单号：按单位、编号规则和单据日期取单据标识和编号
		public bool GetBillIdCode(string UnitID, string NumberCode, string BillDate, string Reserve, bool bReserve, ref string BillId, ref string BillCode)
		{
			DataSet Answer;
			// BillId and BillCode change only on success; on failure they keep the values the
			// caller passed in.
			if (!CommonFunction.ServerOperation("Sys_GetBillIdCode", CommonFunction.ConditionTable("UnitID", UnitID, "NumberCode", NumberCode, "BillDate", BillDate), out Answer))
				return false;
			// Reads the first row of the first answer table, which must have BillId and BillCode
			// columns.
			BillId = Answer.Tables[0].Rows[0]["BillId"].ToString();
			BillCode = Answer.Tables[0].Rows[0]["BillCode"].ToString();
			return true;
		}

		public bool GetBillIdCode(string NumberCode, string BillDate, string Reserve, bool bReserve, out string BillId, out string BillCode)
		{
			// Both outputs are null when the call fails, and the unit is sent as an empty string.
			BillId = BillCode = null;
			return GetBillIdCode("", NumberCode, BillDate, Reserve, bReserve, ref BillId, ref BillCode);
		}

		//当前单据在 QueryData 中的位置，找不到时为 -1
		private int QueryIndex()
		{
			// Compares as strings on the key column, using the value of the condition's first row
			// and ignoring its Name. Returns -1 when there is no paging data and no condition.
			if (QueryData != null && QueryCondition != null && QueryCondition.Rows.Count > 0)
				for (int i = 0; i < QueryData.Rows.Count; i++)
					if (QueryData.Rows[i][QueryConditionObjectCode].ToString() == QueryCondition.Rows[0]["Value"].ToString())
						return i;
			return -1;
		}

		private bool MoveTo(int Index)
		{
			// An index out of range leaves QueryCondition unchanged and returns false, so the page
			// methods report failure at either end without moving.
			if (QueryData == null || Index < 0 || Index >= QueryData.Rows.Count)
				return false;
			QueryCondition = CommonFunction.ConditionTable(QueryConditionObjectCode, QueryData.Rows[Index][QueryConditionObjectCode].ToString());
			return true;
		}

		public bool HeadPage()
		{
			// Works even when the current bill is not in QueryData.
			return MoveTo(0);
		}

		public bool TopPage()
		{
			int Index = QueryIndex();
			// Index 0 (the first bill) or -1 (the current bill is not in the list) gives false.
			return Index > 0 && MoveTo(Index - 1);
		}

		public bool DownPage()
		{
			int Index = QueryIndex();
			// From the last bill, MoveTo(Count) fails; a bill that is not in the list cannot move
			// down.
			return Index >= 0 && MoveTo(Index + 1);
		}

		public bool EndPage()
		{
			// An empty QueryData asks for index -1, which fails.
			return QueryData != null && MoveTo(QueryData.Rows.Count - 1);
		}
	}
}
