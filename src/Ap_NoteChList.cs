/*
 * Lists note close records in a maximized grid and opens the matching bill form for the selected
 * row. Queries run through Ap_NoteCh_ConditionQuery, using a condition built in the Ap_NoteChQc
 * dialog. Refresh reruns the last condition without showing the dialog. The Browse button and a
 * double-click on the grid share one path. On that path, the row's NoteCloseTypeCode chooses the
 * encash or turn-out form, and each form receives the row's condition and the list's result table.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using System.Data.SqlClient;

using ZENLEREX.Win.Common;
using ZENLEREX.Win.UserControl;
using ZENLEREX.Win.Frm;

namespace ZENLEREX.Client.Ap
{
	/// <summary>
	/// Ap_NoteChList 的摘要说明。
	/// </summary>
	public class Ap_NoteChList : ZENLEREX.Win.Frm.FrmList
	{
		private System.Windows.Forms.ToolBarButton ExitButton;
		private System.Windows.Forms.ToolBarButton RefreshButton;
		private System.Windows.Forms.ToolBarButton SysHelpButton;
		private System.Windows.Forms.ToolBarButton toolBarButton5;
		private System.Windows.Forms.ToolBarButton toolBarButton4;
		private System.Windows.Forms.ToolBarButton BrowseButton;
		private System.Windows.Forms.ToolBarButton QueryButton;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public Ap_NoteChList()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Ap_NoteChList));
            this.toolBarButton5 = new System.Windows.Forms.ToolBarButton();
            this.RefreshButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
            this.SysHelpButton = new System.Windows.Forms.ToolBarButton();
            this.ExitButton = new System.Windows.Forms.ToolBarButton();
            this.BrowseButton = new System.Windows.Forms.ToolBarButton();
            this.QueryButton = new System.Windows.Forms.ToolBarButton();
            ((System.ComponentModel.ISupportInitialize)(this.BrowseRowQueryCondition)).BeginInit();
            // 
            // gridQuery1
            // 
            this.gridQuery1.Name = "gridQuery1";
            this.gridQuery1.DoubleClick += new System.EventHandler(this.gridQuery1_DoubleClick);
            // 
            // toolBarBase
            // 
            this.toolBarBase.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.BrowseButton,
            this.toolBarButton5,
            this.QueryButton,
            this.RefreshButton,
            this.toolBarButton4,
            this.SysHelpButton,
            this.ExitButton});
            this.toolBarBase.Name = "toolBarBase";
            this.toolBarBase.Size = new System.Drawing.Size(1176, 43);
            this.toolBarBase.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.BaseSettoolBar_ButtonClick);
            // 
            // imageListBase
            // 
            this.imageListBase.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListBase.ImageStream")));
            // 
            // TitleBar
            // 
            this.TitleBar.Name = "TitleBar";
            this.TitleBar.Size = new System.Drawing.Size(536, 48);
            // 
            // toolBarButton5
            // 
            this.toolBarButton5.Pushed = true;
            this.toolBarButton5.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // RefreshButton
            // 
            this.RefreshButton.ImageIndex = 8;
            this.RefreshButton.Tag = "RefreshButton";
            this.RefreshButton.Text = "刷新";
            this.RefreshButton.ToolTipText = "刷新当前表格内容";
            // 
            // toolBarButton4
            // 
            this.toolBarButton4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // SysHelpButton
            // 
            this.SysHelpButton.ImageIndex = 9;
            this.SysHelpButton.Tag = "SysHelpButton";
            this.SysHelpButton.Text = "帮助";
            this.SysHelpButton.ToolTipText = "系统帮助信息(F1)";
            // 
            // ExitButton
            // 
            this.ExitButton.ImageIndex = 10;
            this.ExitButton.Tag = "ExitButton";
            this.ExitButton.Text = "退出";
            // 
            // BrowseButton
            // 
            this.BrowseButton.ImageIndex = 6;
            this.BrowseButton.Tag = "BrowseButton";
            this.BrowseButton.Text = "浏览";
            this.BrowseButton.ToolTipText = "浏览当前单据详细内容";
            // 
            // QueryButton
            // 
            this.QueryButton.ImageIndex = 11;
            this.QueryButton.Tag = "QueryButton";
            this.QueryButton.Text = "查询";
            this.QueryButton.ToolTipText = "查询(Ctrl+F)";
            // 
            // Ap_NoteChList
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.BrowseQueryConditionColumnsCode = "NoteCloseID";
            this.ClientSize = new System.Drawing.Size(536, 309);
            this.InputControlsStylesCode = "Ap_NoteChList";
            this.Name = "Ap_NoteChList";
            this.QueryReturnTableName = "ReturnTable";
            this.ServerQueryOperationObjectCode = "Ap_NoteCh_ConditionQuery";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.StateExplain = false;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Ap_NoteChList_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.BrowseRowQueryCondition)).EndInit();

        }
		#endregion

		/// <summary>
		/// Returns early if the grid holds only fixed header rows, the cursor is on a header row,
		/// or the row's NoteCloseID is null or "0". Otherwise UpdateBrowseRowQueryCondition
		/// captures the row key before the type is checked.
		/// </summary>
		private void BrowseRowOperation(int OperationState,bool Copy)
		{
			//判断是否有记录
			if (gridQuery1.Rows.Count == this.gridQuery1.Rows.Fixed || gridQuery1.Row == this.gridQuery1.Rows.Fixed-1)
				return ;
			//判断单据标识是否为空
			if (this.gridQuery1[gridQuery1.Row,base.BrowseQueryConditionColumnsCode] == null || this.gridQuery1[gridQuery1.Row,base.BrowseQueryConditionColumnsCode].ToString().Trim () == "0")
				return ;

			//获取当前记录的单据标识
			this.UpdateBrowseRowQueryCondition();
			//获取核销类型
			if (this.gridQuery1[gridQuery1.Row,"NoteCloseTypeCode"] == null)
				return ;
			// "02" opens the encash form and "03" the turn-out form; any other code, or a null
			// type, opens nothing.
			switch (this.gridQuery1[gridQuery1.Row,"NoteCloseTypeCode"].ToString().Trim())
			{
				case "02":
					EncashBrowse();
					break;
				case "03":
					TurnOutBrowse();
					break;
				default:
					break;
			}
		}

		//条件查询操作
		private void QueryButtonOperation(bool bShowDialog)
		{
			// With the dialog, cancelling leaves the previous condition in place and the dialog is
			// disposed either way. Without it (Refresh), nothing runs until a first query has set
			// a condition.
			if (bShowDialog == true)
			{
				Ap_NoteChQc QueryInputDlg = new Ap_NoteChQc();
				QueryInputDlg.ShowDialog();
				if (QueryInputDlg.QueryCondition != null)
				{
					QueryCondition = QueryInputDlg.QueryCondition;
					CommonProcess clsCommonProcess = new CommonProcess();
					// The dialog's readable condition text goes into the title bar's
					// QueryCondition field before the query runs.
					clsCommonProcess.BrowseRowData(TitleBar,"QueryCondition",QueryInputDlg.TitleCondition);
					base.QueryOperation();
				}
				QueryInputDlg.Dispose();
			}
			else
				if (QueryCondition != null)
				base.QueryOperation();
		}
		private void gridQuery1_DoubleClick(object sender, System.EventArgs e)
		{
			BrowseRowOperation((int)OperationStateSetting.BrowseState,false);
		}
		private void BaseSettoolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if(e.Button.Tag == null) return;
			switch(e.Button.Tag.ToString())
			{
				case "BrowseButton":		//浏览
					BrowseRowOperation((int)OperationStateSetting.BrowseState,false);
					break;
				case "RefreshButton":		//刷新按钮
					this.QueryButtonOperation(false);
					break;
				case "SysHelpButton":
					SendKeys.Send("{F1}");
					break;
				case "ExitButton":			//退出按钮
					base.Close();
					break;
				case "QueryButton":			//查询
					this.QueryButtonOperation(true);
					break;
			}
		}
		private void Ap_NoteChList_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch(e.KeyCode)
			{
				case Keys.F :
					// Only Ctrl+F is handled, and it opens the query dialog only while the Browse
					// button is enabled.
					if((Control.ModifierKeys & Keys.Control) == Keys.Control && this.BrowseButton.Enabled == true) this.QueryButtonOperation(true);
					break;
			}
		
		}

		//显示兑现单
		private void EncashBrowse()
		{
			// Opens the bill form modeless in browse state with the selected row's condition, so
			// its load handler queries and shows that bill.
			Ap_NoteBillEncash BillForm = new Ap_NoteBillEncash();
			BillForm.QueryCondition = BrowseRowQueryCondition;
			BillForm.OperationState = (int)OperationStateSetting.BrowseState;
			BillForm.QueryData = this.QueryReturnTable;
			BillForm.Show();
		}
		//显示转出单
		private void TurnOutBrowse()
		{
			// Same hand-off as EncashBrowse, but to the turn-out form, whose Save button starts
			// disabled in browse state.
			Ap_NoteBillTurnOut BillForm = new Ap_NoteBillTurnOut();
			BillForm.QueryCondition = BrowseRowQueryCondition;
			BillForm.OperationState = (int)OperationStateSetting.BrowseState;
			BillForm.QueryData = this.QueryReturnTable;
			BillForm.Show();
		}

	}
}
