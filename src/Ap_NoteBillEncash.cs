/*
 * Runs the note encashment bill form on top of FrmBill. The Save button and F6 both check the
 * bill, insert it through the Ap_NoteEncash_Insert operation and, if that works, switch the form
 * to browse state. Each change of operation state runs ToolState to enable or hide Save. Entering
 * add state also fetches a new bill ID and code, keyed on the text of the BillDate control. On
 * load, a form opened in browse state or as a copy queries one bill and shows it. For a copy, the
 * AccRate field's read-only flag then follows StandardFlag.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using System.Data;
using System.Data.SqlClient;

using ZENLEREX.Win.Common;
using ZENLEREX.Win.UserControl;
using ZENLEREX.Win.Frm;

namespace ZENLEREX.Client.Ap
{
	/// <summary>
	/// Ap_NoteBillEncash 的摘要说明。
	/// </summary>
	public class Ap_NoteBillEncash : ZENLEREX.Win.Frm.FrmBill
    {
		private System.Windows.Forms.ToolBarButton SaveButton;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ToolBarButton ExitButton;
		private System.Windows.Forms.ToolBarButton SysHelpButton;
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Nonzero marks the form as query-only; in browse state ToolState then hides the Save
		/// button and its separator rather than just disabling Save.
		/// </summary>
		private int iQueryState = 0;
		/// <summary>
		/// Must be set before the form loads: the InputUpdate value makes the load handler query
		/// with Ap_Note_QueryOne instead of the default operation code.
		/// </summary>
		private int iAddState = 0;

		public Ap_NoteBillEncash()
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
				if( components != null )
					components.Dispose();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Ap_NoteBillEncash));
			this.SaveButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.ExitButton = new System.Windows.Forms.ToolBarButton();
			this.SysHelpButton = new System.Windows.Forms.ToolBarButton();
			// 
			// imageListBase
			// 
			this.imageListBase.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListBase.ImageStream")));
			// 
			// toolBarBase
			// 
			this.toolBarBase.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
					 this.SaveButton,
					 this.toolBarButton2,
					 this.SysHelpButton,
					 this.ExitButton});
			this.toolBarBase.ButtonSize = new System.Drawing.Size(27, 26);
			this.toolBarBase.Name = "toolBarBase";
			this.toolBarBase.Size = new System.Drawing.Size(678, 43);
			this.toolBarBase.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarBase_ButtonClick);
			// 
			// SaveButton
			// 
			this.SaveButton.ImageIndex = 2;
			this.SaveButton.Tag = "SaveButton";
			this.SaveButton.Text = "保存";
			this.SaveButton.ToolTipText = "保存单据(F6)";
			// 
			// toolBarButton2
			// 
			this.toolBarButton2.Pushed = true;
			this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// ExitButton
			// 
			this.ExitButton.ImageIndex = 13;
			this.ExitButton.Tag = "ExitButton";
			this.ExitButton.Text = "退出";
			// 
			// SysHelpButton
			// 
			this.SysHelpButton.ImageIndex = 12;
			this.SysHelpButton.Tag = "SysHelpButton";
			this.SysHelpButton.Text = "帮助";
			this.SysHelpButton.ToolTipText = "系统帮助信息(F1)";
			// 
			// Ap_NoteBillEncash
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.BillCodeObjectCode = "NoteCloseCode";
			this.BillIdNumberCode = "0340";
			this.BillIDObjectCode = "NoteCloseID";
			this.ClientSize = new System.Drawing.Size(680, 403);
			this.GetKyYearPeriodDateObjectCode = "BillDate";
			this.InputTextStylesCode = "Ap_NoteBillEncash";
			this.Name = "Ap_NoteBillEncash";
			this.QueryConditionComObjectCode = "";
			this.QueryConditionObjectCode = "";
			this.ServerInsertOperationObjectCode = "Ap_NoteEncash_Insert";
			this.ServerQueryOperationObjectCode = "Ap_NoteCh_QueryOne";
			this.Text = "FrmBill---新增";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Ap_NoteBillEncash_KeyDown);
			this.OperationStateChange += new System.EventHandler(this.Ap_NoteBillEncash_OperationStateChange);
			this.Load += new System.EventHandler(this.Ap_NoteBillEncash_Load);

		}
		#endregion

		public int QueryState
		{
			get{return iQueryState;}
			set{iQueryState = value;}
		}
		public int AddState
		{
			get{return iAddState;}
			set{iAddState = value;}
		}
		/// <summary>
		/// Runs from both the load handler and OperationStateChange, so Save follows each state
		/// switch; states other than add and browse leave the toolbar untouched.
		/// </summary>
		private void ToolState()
		{
			switch(base.OperationState)
			{
				case (int)OperationStateSetting.InputAdd://新增状态
					this.SaveButton.Enabled = true;
					break;
				case (int)OperationStateSetting.BrowseState://浏览状态
					if(QueryState == 0)
						this.SaveButton.Enabled = false;
					else
					{
						this.SaveButton.Visible = false;
						this.toolBarButton2.Visible = false;
					}
					break;
			}
		}

		//更新显示的内容
		private void BrowseOperation()
		{
            DataSet ResultDataSet;

            // On failure, a non-null result set supplies the first Message of its Exception table;
            // a null result shows no message at all.
            if (base.QueryOperation(base.ServerQueryOperationObjectCode, out ResultDataSet))
            {
                base.BillBrowseData(ResultDataSet, false);
                // Copy is still true here because the load handler clears it only after this
                // method returns, so a copied bill gets its AccRate lock from the StandardFlag
                // just loaded.
                if (Copy == true)
                    ControlAccRate();
            }
            else
                if (ResultDataSet != null)
                    MessageWindow.Show(ResultDataSet.Tables["Exception"].Rows[0]["Message"].ToString().Trim(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		//保存单据
		private void SaveButtonOperation()
		{
			if (base.BillDataValidity() == false)
				return;

			DataSet ResultDataSet;	
			DataSet ActiveDataSet = base.GetBillData;
			// Only add state sends anything to the server; in any other state a bill that passes
			// validation is silently not saved.
			switch(base.OperationState)
			{
				case (int)OperationStateSetting.InputAdd://新增状态
					// A successful insert switches to browse state; a failure shows the Message
					// from the first row of the result's first table.
					if (base.SaveOperation(base.ServerInsertOperationObjectCode,ActiveDataSet,out ResultDataSet) == true)
						base.OperationState = (int)OperationStateSetting.BrowseState;
					else
                        MessageWindow.Show(ResultDataSet.Tables[0].Rows[0]["Message"].ToString(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;
			}
		}
		private void Ap_NoteBillEncash_OperationStateChange(object sender, System.EventArgs e)
		{
			ToolState();
			if(base.OperationState == (int)OperationStateSetting.InputAdd)
				this.GetBillIdCodeOperation();
		}

		private void GetBillIdCodeOperation()
		{
			 string BillId,BillCode;
			 // The new ID and code depend on the date typed in BillDate; if GetBillIdCode returns
			 // false, both fields keep their previous text.
			 if(base.GetBillIdCode(base.BillIdNumberCode,this.FindControl(base.GetKyYearPeriodDateObjectCode).Text,"",false,out BillId,out BillCode) == true)
			 {
                 this.FindControl(base.BillIDObjectCode).Text = BillId;
                 this.FindControl(base.BillCodeObjectCode).Text = BillCode;
			 }
		}
		private void toolBarBase_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Buttons with no Tag, such as the separator, are ignored.
			if(e.Button.Tag == null) return;
			switch(e.Button.Tag.ToString())
			{
				case "SaveButton":		//保存按钮
					SaveButtonOperation();
					break;
				case "SysHelpButton":
					// Re-sends F1 so that help opens through the same key path as pressing F1
					// directly.
					SendKeys.Send("{F1}");
					break;
				case "ExitButton":			//退出按钮
					this.Close();
					break;
			}
		}

		private void Ap_NoteBillEncash_Load(object sender, System.EventArgs e)
        {
            ToolState();
			// Copy also forces a query, so a copy loads the source bill even when the form is not
			// in browse state; resetting Copy afterwards means later code no longer treats the
			// form as a copy.
			if(base.OperationState == (int)OperationStateSetting.BrowseState || base.Copy == true)
			{
                if (iAddState == (int)OperationStateSetting.InputUpdate)
                    this.ServerQueryOperationObjectCode = "Ap_Note_QueryOne";
				this.BrowseOperation();
				base.Copy = false;
			}
		}

		private void Ap_NoteBillEncash_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch(e.KeyCode)
			{
				case Keys.F6 :
					// F6 saves only while Save is enabled; SaveButtonOperation then ignores any
					// state other than add.
					if(this.SaveButton.Enabled == true)
						this.SaveButtonOperation();
					break;
			}
		}


        private void ControlAccRate()
        {
            // StandardFlag must hold an integer, or int.Parse throws. For example, "1" makes
            // AccRate read-only, while "0" or any other number leaves it editable.
            if (int.Parse(this.FindControl("StandardFlag").Text) == 1)
                ((MyInputText)this.FindControl("AccRate")).ReadOnly = true ;
            else
                ((MyInputText)this.FindControl("AccRate")).ReadOnly = false;
        }
	}
}
