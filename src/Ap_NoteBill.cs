/*
 * Drives the edit form for a single payable note: loading it, adding or editing it, saving,
 * deleting, checking and unchecking it, and starting payment, cancel-payment, transfer-out and
 * return actions. Toolbar clicks and the shortcut keys lead to private handlers. Each handler
 * checks form fields, calls a named server operation through the FrmBill base, and then usually
 * reloads the record with BrowseOperation. Button availability is set in two passes. ToolState
 * works from OperationState and QueryState, then ToolStateData refines it from the checker field
 * and the close type code. The base Copy flag decides which of those follow-ups BrowseOperation
 * runs.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ZENLEREX.Win.Frm;
using ZENLEREX.Win.UserControl;
using ZENLEREX.Win.Common;





namespace ZENLEREX.Client.Ap
{
	#region  窗体类
	/// <summary>
	/// Uses FrmBill members it does not declare here, among them OperationState, QueryCondition,
	/// Copy, FindControl, toolBarBase and the server-call helpers, and configures them through the
	/// object codes assigned in InitializeComponent.
	/// </summary>
	public class Ap_NoteBill : FrmBill
	{
		#region 组件设计器生成的变量
		/// <summary>
		/// Each button's Tag is set to its field name, and toolBarBase_ButtonClick dispatches on
		/// that Tag text, so a Tag and its switch case must be renamed together.
		/// </summary>
		private System.Windows.Forms.ToolBarButton AddButton;
		private System.Windows.Forms.ToolBarButton UpdateButton;
		private System.Windows.Forms.ToolBarButton DelButton;
		private System.Windows.Forms.ToolBarButton SaveButton;
		private System.Windows.Forms.ToolBarButton QuitButton;
		/// <summary>
		/// The numbered toolBarButton fields are separators with no Tag, which makes the click
		/// handler ignore them.
		/// </summary>
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton HeadRowButton;
		private System.Windows.Forms.ToolBarButton TopRowButton;
		private System.Windows.Forms.ToolBarButton DownRowButton;
		private System.Windows.Forms.ToolBarButton EndRowButton;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ToolBarButton ExitButton;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
		private System.Windows.Forms.ToolBarButton AbandonCheckButton;
		private System.Windows.Forms.ToolBarButton CheckButton;
		private System.Windows.Forms.ToolBarButton SysHelpButton;
		private System.Windows.Forms.ToolBarButton toolBarButton4;
		private System.Windows.Forms.ToolBarButton EncashButton;
		private System.Windows.Forms.ToolBarButton ReferButton;
		private System.Windows.Forms.ToolBarButton toolBarButton5;
		private System.Windows.Forms.ToolBarButton CancelEncashButton;
		private System.Windows.Forms.ToolBarButton TurnOutButton;
		private System.Windows.Forms.ToolBarButton TurnInButton;
		private System.Windows.Forms.ToolBarButton toolBarButton6;

		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#endregion
		/// <summary>
		/// A value of 0 means a normal note with a full working toolbar. Any other value makes
		/// browse state hide the editing and navigation buttons instead of enabling them.
		/// </summary>
		int iQueryState=0;

		#region 构造函数和析构函数
		/// <summary>
		/// InitializeComponent relies on imageListBase and toolBarBase already existing, because
		/// they are not created in this class.
		/// </summary>
		public Ap_NoteBill()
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
			// Only the designer container is released here; the inherited toolbar and image list
			// are left to base.Dispose.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Ap_NoteBill));
			this.AddButton = new System.Windows.Forms.ToolBarButton();
			this.UpdateButton = new System.Windows.Forms.ToolBarButton();
			this.DelButton = new System.Windows.Forms.ToolBarButton();
			this.SaveButton = new System.Windows.Forms.ToolBarButton();
			this.QuitButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.HeadRowButton = new System.Windows.Forms.ToolBarButton();
			this.TopRowButton = new System.Windows.Forms.ToolBarButton();
			this.DownRowButton = new System.Windows.Forms.ToolBarButton();
			this.EndRowButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.ExitButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
			this.AbandonCheckButton = new System.Windows.Forms.ToolBarButton();
			this.CheckButton = new System.Windows.Forms.ToolBarButton();
			this.SysHelpButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
			this.EncashButton = new System.Windows.Forms.ToolBarButton();
			this.ReferButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton5 = new System.Windows.Forms.ToolBarButton();
			this.CancelEncashButton = new System.Windows.Forms.ToolBarButton();
			this.TurnOutButton = new System.Windows.Forms.ToolBarButton();
			this.TurnInButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton6 = new System.Windows.Forms.ToolBarButton();
			// 
			// imageListBase
			// 
			this.imageListBase.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListBase.ImageStream")));
			// 
			// toolBarBase
			// 
			this.toolBarBase.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																							this.AddButton,
																							this.UpdateButton,
																							this.DelButton,
																							this.SaveButton,
																							this.QuitButton,
																							this.toolBarButton5,
																							this.ReferButton,
																							this.toolBarButton3,
																							this.CheckButton,
																							this.AbandonCheckButton,
																							this.toolBarButton4,
																							this.EncashButton,
																							this.CancelEncashButton,
																							this.toolBarButton1,
																							this.TurnOutButton,
																							this.TurnInButton,
																							this.toolBarButton6,
																							this.HeadRowButton,
																							this.TopRowButton,
																							this.DownRowButton,
																							this.EndRowButton,
																							this.toolBarButton2,
																							this.SysHelpButton,
																							this.ExitButton});
			this.toolBarBase.ButtonSize = new System.Drawing.Size(27, 26);
			this.toolBarBase.Name = "toolBarBase";
			this.toolBarBase.Size = new System.Drawing.Size(678, 43);
			this.toolBarBase.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarBase_ButtonClick);
			// 
			// AddButton
			// 
			this.AddButton.ImageIndex = 0;
			this.AddButton.Tag = "AddButton";
			this.AddButton.Text = "新增";
			this.AddButton.ToolTipText = "新增一张单据(F5)";
			// 
			// UpdateButton
			// 
			this.UpdateButton.ImageIndex = 1;
			this.UpdateButton.Tag = "UpdateButton";
			this.UpdateButton.Text = "修改";
			this.UpdateButton.ToolTipText = "修改当前单据(F3)";
			// 
			// DelButton
			// 
			this.DelButton.ImageIndex = 3;
			this.DelButton.Tag = "DelButton";
			this.DelButton.Text = "删除";
			// 
			// SaveButton
			// 
			this.SaveButton.ImageIndex = 2;
			this.SaveButton.Tag = "SaveButton";
			this.SaveButton.Text = "保存";
			this.SaveButton.ToolTipText = "保存单据(F6)";
			// 
			// QuitButton
			// 
			this.QuitButton.ImageIndex = 4;
			this.QuitButton.Tag = "QuitButton";
			this.QuitButton.Text = "放弃";
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Pushed = true;
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// HeadRowButton
			// 
			this.HeadRowButton.ImageIndex = 8;
			this.HeadRowButton.Tag = "HeadRowButton";
			this.HeadRowButton.Text = "首张";
			this.HeadRowButton.ToolTipText = "定位首张单据(Ctrl+Home)";
			// 
			// TopRowButton
			// 
			this.TopRowButton.ImageIndex = 9;
			this.TopRowButton.Tag = "TopRowButton";
			this.TopRowButton.Text = "上张";
			this.TopRowButton.ToolTipText = "定位上张单据(Ctrl+PageUp)";
			// 
			// DownRowButton
			// 
			this.DownRowButton.ImageIndex = 10;
			this.DownRowButton.Tag = "DownRowButton";
			this.DownRowButton.Text = "下张";
			this.DownRowButton.ToolTipText = "定位下张单据(Ctrl+PageDown)";
			// 
			// EndRowButton
			// 
			this.EndRowButton.ImageIndex = 11;
			this.EndRowButton.Tag = "EndRowButton";
			this.EndRowButton.Text = "末张";
			this.EndRowButton.ToolTipText = "定位末张单据(Ctrl+End)";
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
			// toolBarButton3
			// 
			this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// AbandonCheckButton
			// 
			this.AbandonCheckButton.ImageIndex = 6;
			this.AbandonCheckButton.Tag = "AbandonCheckButton";
			this.AbandonCheckButton.Text = "弃审";
			// 
			// CheckButton
			// 
			this.CheckButton.ImageIndex = 5;
			this.CheckButton.Tag = "CheckButton";
			this.CheckButton.Text = "审核";
			// 
			// SysHelpButton
			// 
			this.SysHelpButton.ImageIndex = 12;
			this.SysHelpButton.Tag = "SysHelpButton";
			this.SysHelpButton.Text = "帮助";
			this.SysHelpButton.ToolTipText = "系统帮助信息(F1)";
			// 
			// toolBarButton4
			// 
			this.toolBarButton4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// EncashButton
			// 
			this.EncashButton.ImageIndex = 16;
			this.EncashButton.Tag = "EncashButton";
			this.EncashButton.Text = "付款";
			// 
			// ReferButton
			// 
			this.ReferButton.ImageIndex = 7;
			this.ReferButton.Tag = "ReferButton";
			this.ReferButton.Text = "引用";
			// 
			// toolBarButton5
			// 
			this.toolBarButton5.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// CancelEncashButton
			// 
			this.CancelEncashButton.ImageIndex = 17;
			this.CancelEncashButton.Tag = "CancelEncashButton";
			this.CancelEncashButton.Text = "弃付";
			// 
			// TurnOutButton
			// 
			this.TurnOutButton.ImageIndex = 18;
			this.TurnOutButton.Tag = "TurnOutButton";
			this.TurnOutButton.Text = "转出";
			this.TurnOutButton.ToolTipText = "转出";
			// 
			// TurnInButton
			// 
			this.TurnInButton.ImageIndex = 19;
			this.TurnInButton.Tag = "TurnInButton";
			this.TurnInButton.Text = "退回";
			this.TurnInButton.ToolTipText = "退回";
			// 
			// toolBarButton6
			// 
			this.toolBarButton6.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// Ap_NoteBill
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.BillCodeObjectCode = "NoteCode";
			this.BillIDObjectCode = "NoteID";
			this.BillIdNumberCode = "0301";
			this.CheckObjectCode = "Checker";
			this.ClientSize = new System.Drawing.Size(680, 403);
			this.GetKyYearPeriodDateObjectCode = "BillDate";
			this.InputTextStylesCode = "Ap_NoteBill";
			this.Name = "Ap_NoteBill";
			this.QueryConditionObjectCode = "NoteID";
			this.ServerAbandonCheckOperationObjectCode = "Ap_Note_AbandonCheck";
			this.ServerCheckOperationObjectCode = "Ap_Note_Check";
			this.ServerDelOperationObjectCode = "Ap_Note_Delete";
			this.ServerInsertOperationObjectCode = "Ap_Note_Insert";
			this.ServerQueryOperationObjectCode = "Ap_Note_QueryOne";
			this.ServerUpdateOperationObjectCode = "Ap_Note_Update";
			this.Text = "FrmBill---新增";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Ap_NoteBill_KeyDown);
			this.InputTextTextChangedLeave += new System.EventHandler(this.Ap_NoteBill_InputTextTextChangedLeave);
			this.OperationStateChange += new System.EventHandler(this.Ap_NoteBill_OperationStateChange);
			this.Load += new System.EventHandler(this.Ap_NoteBill_Load);

		}
		#endregion  
		#region  自建幻影代码

	    /// <summary>
	    /// Read only by ToolState, in browse state. Set it before the form loads, because Load
	    /// calls ToolState first.
	    /// </summary>
	    public int QueryState
		{
			get
			{
				return iQueryState;
			}
			set
			{
				iQueryState=value;
			}
		}

    
		//按钮状态设置
		private void ToolState()
		{
			// Any OperationState other than the three handled cases leaves every button as it was.
			switch(OperationState)
			{
				// While adding, only Refer, Save and Quit stay usable, so the user must save or
				// quit before navigating or checking.
				case (int)OperationStateSetting.InputAdd:		//输入新增状态
					AddButton.Enabled=false;
					UpdateButton.Enabled=false;
					DelButton.Enabled=false;
                    ReferButton.Enabled=true;
					SaveButton.Enabled=true;
					QuitButton.Enabled=true;
					HeadRowButton.Enabled=false;
					TopRowButton.Enabled=false;
					DownRowButton.Enabled=false;
					EndRowButton.Enabled=false;
					CheckButton.Enabled = false;
					AbandonCheckButton.Enabled =false;
					EncashButton.Enabled=false;
					CancelEncashButton.Enabled=false;
					TurnOutButton.Enabled=false;
					TurnInButton.Enabled=false;
					break;			
				// Editing uses exactly the same button set as adding.
				case (int)OperationStateSetting.InputUpdate:	//输入修改状态
					AddButton.Enabled=false;
					UpdateButton.Enabled=false;
					DelButton.Enabled=false;
                    ReferButton.Enabled=true;
					SaveButton.Enabled=true;
					QuitButton.Enabled=true;
					HeadRowButton.Enabled=false;
					TopRowButton.Enabled=false;
					DownRowButton.Enabled=false;
					EndRowButton.Enabled=false;
					CheckButton.Enabled = false;
					AbandonCheckButton.Enabled =false;
					EncashButton.Enabled=false;
					CancelEncashButton.Enabled=false;
					TurnOutButton.Enabled=false;
					TurnInButton.Enabled=false;
					break;	
				// Browse state gives a first, state-based setting. ToolStateData then refines the
				// check and payment buttons from the loaded record.
				case (int)OperationStateSetting.BrowseState:	//浏览状态
					if(QueryState==0)//正常单据
					{
						AddButton.Enabled=true;
						UpdateButton.Enabled=true;
						DelButton.Enabled=true;
						SaveButton.Enabled=false;
						QuitButton.Enabled=false;
						HeadRowButton.Enabled=true;
						TopRowButton.Enabled=true;
						DownRowButton.Enabled=true;
						EndRowButton.Enabled=true;
						CheckButton.Enabled=true;
						AbandonCheckButton.Enabled=true;
						EncashButton.Enabled=true;
                        ReferButton.Enabled=false;
						// These start disabled here; only ToolStateData turns them on, according
						// to the record's close type.
						CancelEncashButton.Enabled=false;
						TurnOutButton.Enabled=false;
						TurnInButton.Enabled=false;
					}
					else//查询单据
					{
						// In query mode the buttons are hidden rather than disabled, leaving only
						// Help, Exit and the last separator visible. No shown code makes them
						// visible again.
						AddButton.Visible =false;
						UpdateButton.Visible =false;
						DelButton.Visible =false;
						SaveButton.Visible =false;
						QuitButton.Visible =false;
						HeadRowButton.Visible =false;
						TopRowButton.Visible =false;
						DownRowButton.Visible =false;
						EndRowButton.Visible =false;
						CheckButton.Visible =false;
						AbandonCheckButton.Visible =false;
						EncashButton.Visible =false;
						toolBarButton1.Visible =false;
						toolBarButton2.Visible =false;
						toolBarButton3.Visible =false;
						toolBarButton4.Visible =false;
                        ReferButton.Visible=false;
						CancelEncashButton.Visible=false;
						TurnOutButton.Visible=false;
						TurnInButton.Visible=false;
						toolBarButton5.Visible=false;
					}
					break;			
			}
		}

		
		//根据单据当前数据设置相应工具按钮状态
		private void ToolStateData()
		{
			// A note counts as checked when the checker text is neither empty nor the literal word
			// "null". The same test guards update and delete.
			if(FindControl(CheckObjectCode).Text.Trim() !="" && FindControl(CheckObjectCode).Text.Trim()!="null" )//已审核
			{
					CheckButton.Enabled=false;
				    AbandonCheckButton.Enabled=true;
					// Close type codes outside the three cases below leave the payment and
					// transfer buttons in their prior state.
					switch(FindControl("NoteCloseTypeCode").Text.Trim())
					{
					// This code enables payment and transfer-out. Because
					// CancelEncashButtonOperation refuses whenever EncashButton is enabled,
					// cancelling is blocked in this case.
					case "01":
						EncashButton.Enabled=true;
						CancelEncashButton.Enabled=false;
						TurnOutButton.Enabled=true;	
						TurnInButton.Enabled=false;
						break;
					// This code enables only cancel-payment.
					case "02":
						EncashButton.Enabled=false;
						CancelEncashButton.Enabled=true;
						TurnOutButton.Enabled=false;
						TurnInButton.Enabled=false;
						break;
					// This code enables only the return action.
					case "03":
						EncashButton.Enabled=false;
						CancelEncashButton.Enabled=false;
						TurnOutButton.Enabled=false;
						TurnInButton.Enabled=true;
						break;
					}

			}
			else
			{
				// An unchecked note allows checking and nothing further down the payment chain.
				CheckButton.Enabled=true;
				AbandonCheckButton.Enabled=false;
				EncashButton.Enabled=false;
				CancelEncashButton.Enabled=false;
				TurnOutButton.Enabled=false;
				TurnInButton.Enabled=false;
			}
		}
		/*********************浏览数据*************************************/
		private void BrowseOperation()
		{
			// Reloads the note that the base's current query condition points to.
			DataSet QueryDs=null;
			// On failure QueryDs may come back holding an "Exception" table with the message, or
			// it may stay null.
			if(QueryOperation(ServerQueryOperationObjectCode,out QueryDs))
			{
				// The false argument here contrasts with the true passed by ReferButtonOperation
				// for referenced data.
				BillBrowseData(QueryDs,false);  //刷新浏览
				// In copy mode the data-based button refresh is skipped and only the exchange-rate
				// lock is recomputed.
				if(!Copy) ToolStateData();
				if(Copy) ControlAccRate();
			}
			else
			{
				// A failed reload in browse state restores the controls' earlier values so the
				// form does not show partial data.
				if(OperationState == (int)OperationStateSetting.BrowseState)  //如果是浏览状态则恢复原来的界面值
					BillInputControlResume();
				if(QueryDs!=null)
					MessageWindow.Show(QueryDs.Tables["Exception"].Rows[0]["Message"].ToString().Trim(),StaticVariable.MessageBoxTitle,
						MessageBoxButtons.OK,MessageBoxIcon.Stop);
			}
			
		}

		/*********************保存数据按钮*************************************/
		private void SaveButtonOperation()    
		{
             // Validation runs before any data is read, and a failed check simply returns.
             if(!BillDataValidity()) return; //资料有效性检查



			DataSet SaveDs=null;

            //增加判断条件 (到期日期不能小于签发日期)
            if (FindControl("SignDate").Text.ToString().Trim().CompareTo(FindControl("ExpireDate").Text.ToString().Trim()) > 0)
            {
                // The date check compares the two trimmed texts as strings with CompareTo, so it
                // matches date order only when the text layout sorts the way dates do. Equal dates
                // pass, because only a result greater than zero is rejected.
                MessageWindow.Show("到期日期不能小于签发日期！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK,
                                   MessageBoxIcon.Stop);
                return;
            }

            

			// Snapshot of the form data, taken after validation, that is sent to the insert or
			// update operation.
			DataSet MyDataSet=GetBillData;
            
                    // Only the add and edit states save. In any other state the method does
                    // nothing after reading the data.
                    if (OperationState == (int)OperationStateSetting.InputAdd)      //新增
                    {
                        if (SaveOperation(ServerInsertOperationObjectCode, MyDataSet, out SaveDs))
                        {
                            OperationState = (int)OperationStateSetting.BrowseState;
                        }
                        else
                        {
                            // On failure the message is read from the first table's first row, not
                            // from an "Exception" table by name as the other handlers do.
                            MessageWindow.Show(SaveDs.Tables[0].Rows[0]["Message"].ToString(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK,
                                               MessageBoxIcon.Stop);
                        }
                    }
                    else if (OperationState == (int)OperationStateSetting.InputUpdate)                 //修改
                    {
                        // A successful update returns the form to browse state, just as an insert
                        // does.
                        if (SaveOperation(ServerUpdateOperationObjectCode, MyDataSet, out SaveDs))
                        {
                            OperationState = (int)OperationStateSetting.BrowseState;
                        }
                        else
                        {
                            MessageWindow.Show(SaveDs.Tables[0].Rows[0]["Message"].ToString(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK,
                                               MessageBoxIcon.Stop);
                        }
                    }
		}
		

		/*********************删除按钮*************************************/
		private void DelButtonOperation()   
		{
			// The guards run in order: no loaded note, then already checked, then no query
			// condition, then user confirmation.
			DataSet DelDs=null;
			// QueryConditionObjectCode is "NoteID", so an empty note ID field means nothing is
			// loaded.
			if(FindControl(QueryConditionObjectCode).Text.Trim()=="")
			{
				MessageWindow.Show("当前无可操作的单据！",StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Stop);
			}
			else if(FindControl(CheckObjectCode).Text.Trim()!="" && FindControl(CheckObjectCode).Text.Trim()!="null")
			{
				MessageWindow.Show("当前单据已审核,不能删除！",StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Stop);
			}
            
			else
			{
                // A missing query condition ends the delete silently, with no message.
                if (QueryCondition == null)
                    return;
				if(MessageWindow.Show("是否删除当前单据？",StaticVariable.MessageBoxTitle,MessageBoxButtons.YesNo,MessageBoxIcon.Question)==DialogResult.No)
					return;
				// After a successful delete the controls are restored, and the form re-queries
				// only while a query condition is still set.
				if(DeleteOperation(ServerDelOperationObjectCode,ref DelDs))
				{
					BillInputControlResume();
					if(QueryCondition!=null)
					BrowseOperation();
				}
				else
					MessageWindow.Show(DelDs.Tables["Exception"].Rows[0]["Message"].ToString().Trim(),StaticVariable.MessageBoxTitle,
						MessageBoxButtons.OK,MessageBoxIcon.Stop);
			}
		}

		/*********************引用按钮*************************************/
		private void ReferButtonOperation()
		{
			// Modal picker. After it closes, SelectData is non-null only when a row was chosen.
			Ap_NoteBillRefer BillReferForm=new Ap_NoteBillRefer();
			BillReferForm.GridName="gridQuery1";
			BillReferForm.ShowDialog(); 
			if(BillReferForm.SelectData!=null)
			{
				// The picked table is renamed to the main table name so that BillBrowseData loads
				// it the same way as a queried note.
				BillReferForm.SelectData.Tables[0].TableName=MainTableName;
				BillBrowseData(BillReferForm.SelectData,true);
				UpdateInputControlStateData();
				// The company is locked after a reference so the referenced data stays tied to
				// that company.
				FindControl("CompanyID").Enabled = false;
			}
		}

        /// <summary>
        /// A note linked to a payment application cannot have its supplier changed; without a link
        /// the supplier is editable again.
        /// </summary>
        private void UpdateInputControlStateData()
        {
            if (FindControl("PayApplyCode").Text != "" && FindControl("PayApplyCode").Text != "null")
                ((MyInputText)FindControl("SupplierCode")).ReadOnly = true;
            else
                ((MyInputText)FindControl("SupplierCode")).ReadOnly = false;
            ControlAccRate();
        }


		/*************************修改按钮*************************************/
		private void UpdateButtonOperation()
		{
			if(FindControl(QueryConditionObjectCode).Text.Trim()=="")
			{
				MessageWindow.Show("当前无可操作的单据！",StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Stop);
			}
			else if(FindControl(CheckObjectCode).Text.Trim()!="" && FindControl(CheckObjectCode).Text.Trim()!="null")
			{
				MessageWindow.Show("当前单据已审核,不能修改！",StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Stop);
			}
			else
            {
                // Entering edit state comes first, so the state-change handler updates the buttons
                // before the rate lock is recomputed.
                OperationState = (int) OperationStateSetting.InputUpdate;
                ControlAccRate();
            }
		}

		/*************************放弃按钮*************************************/
		private void QuitButtonOperation()
		{
			// Browse state is set before the controls are restored and the note is reloaded. The
			// reload's ToolStateData call then sets the data-dependent buttons from the stored
			// record.
			OperationState=(int)OperationStateSetting.BrowseState;
			BillInputControlResume();     //控件状态恢复
			if(QueryCondition!=null)
                BrowseOperation();
		}


		/***********************审核操作*******************************/
		private void CheckButtonOperation()
		{
			if(FindControl(QueryConditionObjectCode).Text.Trim()=="")
			{
				MessageWindow.Show("当前无可操作的单据！",StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Stop);
			}
			else
			{
				// QueryCondition holds Name/Value rows. Copying it leaves the base's own condition
				// unchanged while two more rows are added.
				DataTable QueryDt;
				DataRow QueryDr;
				QueryDt=QueryCondition.Copy();
				QueryDr=QueryDt.NewRow();
				// For example, a two-row condition holding only NoteID becomes four rows, adding
				// Checker with the user code and CheckDate with the current time text.
				QueryDr["Name"]="Checker";
				QueryDr["Value"]=StaticVariable.OperationUserCode;
				QueryDt.Rows.Add(QueryDr);
				QueryDr=QueryDt.NewRow();
				QueryDr["Name"]="CheckDate";
				QueryDr["Value"]=StaticVariable.NewDateTime.ToString();
				QueryDt.Rows.Add(QueryDr);
				DataSet CheckDs=null;
				if(CheckOperation(ServerCheckOperationObjectCode,QueryDt,ref CheckDs))
				{
					// On success the same values are written into the form, so the check shows
					// without a round trip. ToolStateData then takes the checked branch.
					FindControl(CheckObjectCode).Text =StaticVariable.OperationUserCode;
					FindControl("CheckerName").Text=StaticVariable.OperationUserName;
					FindControl("CheckDate").Text =StaticVariable.NewDateTime.ToString();
					ToolStateData();
				}
				else
				{
					MessageWindow.Show(CheckDs.Tables["Exception"].Rows[0]["Message"].ToString().Trim(),StaticVariable.MessageBoxTitle,
						MessageBoxButtons.OK,MessageBoxIcon.Stop);
				}
			}
		}
 
		/***********************弃审操作*******************************/
		private void AbandonCheckButtonOperation()
		{
			if(FindControl(QueryConditionObjectCode).Text.Trim()=="")
			{
				MessageWindow.Show("当前无可操作的单据！",StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Stop);

			}
			else
			{
				DataTable QueryDt;
				// Unchecking sends the condition as it is, with no checker rows added.
				QueryDt=QueryCondition.Copy();
				DataSet CheckDs=null;
				if(CheckOperation(ServerAbandonCheckOperationObjectCode,QueryDt,ref CheckDs))
				{
					// Clearing the checker text makes ToolStateData take its unchecked branch,
					// which disables all the payment buttons.
					FindControl(CheckObjectCode).Text ="";
					FindControl("CheckerName").Text="";
					FindControl("CheckDate").Text ="";
					ToolStateData();
				}
				else
				{
					MessageWindow.Show(CheckDs.Tables["Exception"].Rows[0]["Message"].ToString().Trim(),StaticVariable.MessageBoxTitle,
						MessageBoxButtons.OK,MessageBoxIcon.Stop);
				}
			}
		}

		//输入状态改变时
		private void Ap_NoteBill_OperationStateChange(object sender, System.EventArgs e)
		{
			// Button layout by state comes first. Entering add state then requests a fresh note
			// number, and entering browse state refines the buttons from the record.
			ToolState();      //工具按钮设定
			if(OperationState ==(int)OperationStateSetting.InputAdd)  //输入新增状态
				GetBillIdCodeOperation();
			if(OperationState == (int)OperationStateSetting.BrowseState)//浏览状态
				ToolStateData();
		}
		


		/***********************跳到首记录按钮*******************************/
		private void HeadRowButtonOperation()
		{
			if(HeadPage())    //跳到首记录
				BrowseOperation();
		}

		/***********************跳到末记录按钮*******************************/
		private void EndRowButtonOperation()
		{
			if(EndPage())     /*跳到尾记录*/
				BrowseOperation(); 
		}
		/***********************跳到上一记录按钮*******************************/
		private void TopRowButtonOperation()
		{
			// When there is no previous record, the first record is loaded instead, so the button
			// always lands on a record if one exists.
			if(TopPage())    //跳到上一记录
				BrowseOperation(); 
			else
				if(HeadPage())    //跳到首记录
					BrowseOperation();		
		}

		/***********************跳到下一记录按钮*******************************/
		private void DownRowButtonOperation()
		{
			// The same fallback in the other direction: a failed next-record move loads the last
			// record.
			if(DownPage())   //跳到下一记录
				BrowseOperation();  
			else
				if(EndPage())     /*跳到尾记录*/
					BrowseOperation(); 
		}

		/***********************取单号*******************************/
		private  void GetBillIdCodeOperation()
		{
		    // The note number depends on the selected company, so with no company selected the
		    // code and ID fields are left as they are.
		    InputComboBox BillUnitNameObject=(InputComboBox)FindControl("CompanyID");
			if(BillUnitNameObject.SelectedValue == null)
				return;
			string BillIdCode=null,BillCode=null;

			// Passes the company, the number prefix BillIdNumberCode, and the BillDate text as the
			// period date. On success the fields named by BillCodeObjectCode and BillIDObjectCode,
			// NoteCode and NoteID, are filled.
			if(GetBillIdCode(BillUnitNameObject.SelectedValue.ToString(),BillIdNumberCode,FindControl(GetKyYearPeriodDateObjectCode).Text,"",false,
				ref BillIdCode,ref BillCode))			
			{  //新增查单号成功
				FindControl(BillCodeObjectCode).Text=BillCode;
				FindControl(BillIDObjectCode).Text=BillIdCode;
			}
		}

		private void toolBarBase_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Separators carry no Tag, so clicks on them end here.
			if(e.Button.Tag==null)    //无权限标志，直接返回
				return;
			// The permission check runs before any action, and a refusal ends the click with no
			// further message from this method.
			if(!SecurityOperation(sender,e.Button.Tag.ToString()))
				return;
			switch(e.Button.Tag.ToString())
			{
				// Add only changes the state. Button setup and note-number generation happen in
				// the state-change handler.
				case "AddButton":
					OperationState=(int)OperationStateSetting.InputAdd;
					break;
				case "UpdateButton":
					UpdateButtonOperation(); //修改
					break;
				case "QuitButton":
					QuitButtonOperation();
					break;
				case "SaveButton":
					SaveButtonOperation();
					break;
				case "DelButton":
					DelButtonOperation();
					break;

				case "CheckButton":
					CheckButtonOperation();
					break;
				case "AbandonCheckButton":
					AbandonCheckButtonOperation();
					break;

				case "HeadRowButton":
					HeadRowButtonOperation();
					break;
				case "EndRowButton":
					EndRowButtonOperation();
					break;
				case "TopRowButton":
					TopRowButtonOperation();
					break;
				case "DownRowButton":
					DownRowButtonOperation();
					break;
				case "SysHelpButton":
					// Help is passed on as an F1 keystroke; the form's own F1 key case does
					// nothing.
					SendKeys.Send("{F1}");
					break;
				case "ExitButton":
					Close();
					break;
				case "EncashButton":
					EncashButtonOperation();
					break;
				case "CancelEncashButton":
					CancelEncashButtonOperation();
					break;
				case "ReferButton":
					ReferButtonOperation();
					break;
				case "TurnOutButton":
					TurnOutButtonOperation();
					break;
				case "TurnInButton":
					TurnInButtonOperation();
					break;
			}
		}

		/***********************单据加载*******************************/
		private void Ap_NoteBill_Load(object sender, System.EventArgs e)
		{
			ToolState();         //工具按钮设置
			// The form loads a record when it opens in browse state or in copy mode. A form opened
			// in add state starts empty.
			if(OperationState == (int)OperationStateSetting.BrowseState || Copy)
			{
				BrowseOperation();
				// Copy is cleared after the first load, so later reloads run ToolStateData instead
				// of only the rate lock.
				Copy=false;
			}
		}
		
		private void Ap_NoteBill_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Each shortcut acts only when its toolbar button is enabled, which keeps the keys
			// consistent with the current state. This path does not call SecurityOperation.
			switch(e.KeyCode)
			{
				case Keys.F5:          //新增
					if(AddButton.Enabled)
						OperationState=(int)OperationStateSetting.InputAdd;
					break;
				case Keys.F3:          //修改
					if(UpdateButton.Enabled)
						UpdateButtonOperation();
					break;
				case Keys.F6:          //保存
					if(SaveButton.Enabled)
						SaveButtonOperation();
					break;

				case Keys.Next:    //跳到下一条
					// Keys.Next and Keys.Prior are PageDown and PageUp; like Home and End, they
					// navigate only while Ctrl is held.
					if((Control.ModifierKeys & Keys.Control)==Keys.Control)
					{
						if(DownRowButton.Enabled)
							DownRowButtonOperation();
					}
					break;
				case Keys.Prior:    //跳到上一条
					if((Control.ModifierKeys & Keys.Control)==Keys.Control)
					{
						if(TopRowButton.Enabled)
							TopRowButtonOperation();
					}
					break;
				case Keys.Home:    //跳到首记录
					if((Control.ModifierKeys & Keys.Control)==Keys.Control)
					{
						if(HeadRowButton.Enabled)
							HeadRowButtonOperation();
					}
					break;
				case Keys.End:    //跳到篇记录
					if((Control.ModifierKeys & Keys.Control)==Keys.Control)
					{
						if(EndRowButton.Enabled)
							EndRowButtonOperation();
					}
					break;
				// F1 is left with no action here.
				case Keys.F1:      //帮助键
					break;
			}
		}

		//权限验证
		private bool SecurityOperation(object sender, string KeyString)
		{
			// An empty tag is always allowed.
			if (KeyString.Trim() == "")
				return true;
			switch (KeyString)
			{
				case "AddButton":
					// Add, update and delete all require the same edit right.
					return CommonFunction.Security("Ap_Note_Edit");

				case "UpdateButton":
				case "DelButton":
					return CommonFunction.Security("Ap_Note_Edit");
				case "CheckButton":
				case "AbandonCheckButton":
					// Checking and unchecking share a separate check right.
					return CommonFunction.Security("Ap_Note_Check");

			}
			// Every other tag, including Save, Quit, Refer and the payment actions, passes without
			// a permission check.
			return true;
		}

		private void Ap_NoteBill_InputTextTextChangedLeave(object sender, System.EventArgs e)
		{
			// The leaving control is matched by name against each watched field. The checks are
			// independent ifs, so only the matching one runs.
			MyInputText MyInputTextObject=(MyInputText)sender;
			if(MyInputTextObject.Name == FindControl("BillMoney").Name.ToString().Trim())
			{
				ChangeFor();
			}
			if(MyInputTextObject.Name == FindControl("InterestMoney").Name.ToString().Trim())
			{
				ChangeFor();
			}


			// The currency changes whether the rate can be edited, so the lock is set first and
			// the local amounts are recomputed afterwards.
			if(MyInputTextObject.Name == FindControl("ForeignCurrCode").Name.ToString().Trim())
			{
				ControlAccRate();
				ChangeFor();
			}							
			if(MyInputTextObject.Name == FindControl("AccRate").Name.ToString().Trim())
			{
				ChangeFor();
			}

            // The supplier affects only the rate lock, not the amounts.
            if (MyInputTextObject.Name == FindControl("SupplierCode").Name.ToString().Trim())
            {
                ControlAccRate();
            }		    
		}

        //控制汇率（是否允许录入）
        private void ControlAccRate()
        {
            
            // StandardFlag must hold integer text when this runs, or int.Parse throws. A value of
            // 1 makes the rate read-only; any other number leaves it editable.
            if (int.Parse(FindControl("StandardFlag").Text) == 1)
            {
                ((MyInputText) FindControl("AccRate")).ReadOnly = true;
            }
            else
            {
                ((MyInputText) FindControl("AccRate")).ReadOnly = false;
            }
        }

		private void ChangeFor()
		{
			// Local amounts are the foreign amounts times AccRate, rounded by
			// CommonFunction.MoneyDeci. For example, BillMoney 1000 and AccRate 6.5 give 6500
			// before MoneyDeci.
			if(FindControl("AccRate").Text.ToString().Trim()!=null&&FindControl("AccRate").Text.ToString().Trim()!="")
			{
				//将本币赋值
				if(FindControl("BillMoney").Text.ToString().Trim()!=null&&FindControl("BillMoney").Text.ToString().Trim()!="")
					FindControl("CapBillMoney").Text=CommonFunction.MoneyDeci(decimal.Parse(FindControl("BillMoney").Text.ToString().Trim())*decimal.Parse(FindControl("AccRate").Text.ToString().Trim())).ToString();
				// An empty amount field leaves its matching local amount unchanged instead of
				// clearing it.
				if(FindControl("InterestMoney").Text.ToString().Trim()!=null&&FindControl("InterestMoney").Text.ToString().Trim()!="")
					FindControl("CapInterestMoney").Text=CommonFunction.MoneyDeci(decimal.Parse(FindControl("InterestMoney").Text.ToString().Trim())*decimal.Parse(FindControl("AccRate").Text.ToString().Trim())).ToString();
			}
			else
			{
				// With no rate, both local amounts are cleared, because they cannot be derived.
				FindControl("CapBillMoney").Text=null;
				FindControl("CapInterestMoney").Text=null;
			}

		}

		
		/*********************付款操作 ***************************/
		private void EncashButtonOperation()
		{
			// A Voucher value of "0" blocks payment, and nothing is opened.
			if(FindControl("Voucher").Text=="0")
			{
				MessageWindow.Show("应付票据未生成凭证,不能做票据变动！",StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Information);
				return;
			}
			// The payment form gets a copy of this form's query condition, so it works on the same
			// note without sharing the table.
			Ap_NoteBillEncash BillFormObject=new Ap_NoteBillEncash();     

			//传递参数设置
			BillFormObject.Copy=true;                       //是否以复制模式运行窗体
			// The child form starts in add state, with AddState set to the edit state as its add
			// context.
			BillFormObject.AddState=(int)OperationStateSetting.InputUpdate;			//设置新增操作在窗体的什么状态下进行
			BillFormObject.QueryCondition=QueryCondition.Copy();  //设置查询条件内容
			BillFormObject.OperationState=(int)OperationStateSetting.InputAdd;		//设置窗体的运行状态                
			//窗体显示
			BillFormObject.ShowDialog();
			// This form reloads after the dialog closes, whatever the user did in it.
			BrowseOperation();
		}

		/**********************弃付款操作***************************/
		private void CancelEncashButtonOperation()
		{
			// An enabled pay button is taken to mean the note is unpaid, so cancelling is refused.
			if(EncashButton.Enabled)
			{
				MessageWindow.Show("应付票据未付款,不能弃付！",StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Information);
				return;
			}
			if(FindControl(QueryConditionObjectCode).Text.Trim()=="")
			{
				MessageWindow.Show("当前无可操作的单据！",StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Stop);
				return;
			}

			DataTable QueryDt;
			DataRow QueryDr;
			DataSet CheckDs=null;
			// Clone copies only the Name/Value columns, not the rows, so the condition sent holds
			// just the NoteCloseID row.
			QueryDt=QueryCondition.Clone();
			QueryDr=QueryDt.NewRow();
			QueryDr["Name"]="NoteCloseID";
			QueryDr["Value"]=FindControl("NoteCloseID").Text.Trim();
			QueryDt.Rows.Add(QueryDr);

			// On success the note is reloaded and the two buttons are then set directly,
			// overriding whatever the reload's ToolStateData chose.
			if(CheckOperation("Ap_NoteEncash_CancelInsert",QueryDt,ref CheckDs))
			{
				BrowseOperation();
				EncashButton.Enabled=true;
				CancelEncashButton.Enabled=false;
			}
			else
				MessageWindow.Show(CheckDs.Tables["Exception"].Rows[0]["Message"].ToString().Trim(),StaticVariable.MessageBoxTitle,
					MessageBoxButtons.OK,MessageBoxIcon.Stop);
		}

		/*********************转出操作*************************************/
		private void TurnOutButtonOperation()
		{
			// Follows the same child-form pattern as payment but skips the voucher check and the
			// empty-note guard.
			Ap_NoteBillTurnOut BillFormObject=new Ap_NoteBillTurnOut();     

			//传递参数设置
			BillFormObject.Copy=true;                       //是否以复制模式运行窗体
			BillFormObject.AddState=(int)OperationStateSetting.InputUpdate;			//设置新增操作在窗体的什么状态下进行
			BillFormObject.QueryCondition=QueryCondition.Copy();  //设置查询条件内容
			BillFormObject.OperationState=(int)OperationStateSetting.InputAdd;		//设置窗体的运行状态                
			//窗体显示
			BillFormObject.ShowDialog();
			// Reloads this form after the transfer dialog closes.
			BrowseOperation();
		}
		
		/*********************退回操作*************************************/
		private void TurnInButtonOperation()
		{
			// A return needs a loaded note. Its condition is built from an empty clone holding
			// only the NoteID row.
			if(FindControl(QueryConditionObjectCode).Text.Trim()=="")
			{
				MessageWindow.Show("当前无可操作的单据！",StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Stop);
				return;
			}
			DataTable QueryDt;
			DataRow QueryDr;
			DataSet CheckDs=null;
			QueryDt=QueryCondition.Clone();
			QueryDr=QueryDt.NewRow();
			QueryDr["Name"]="NoteID";
			QueryDr["Value"]=FindControl("NoteID").Text.Trim();
			QueryDt.Rows.Add(QueryDr);

			// Success only reloads the note; the buttons come from the reloaded data through
			// ToolStateData.
			if(CheckOperation("Ap_Note_TurnIn",QueryDt,ref CheckDs))
			{
				BrowseOperation();
			}
			else
				MessageWindow.Show(CheckDs.Tables["Exception"].Rows[0]["Message"].ToString().Trim(),StaticVariable.MessageBoxTitle,
					MessageBoxButtons.OK,MessageBoxIcon.Stop);
		}
		#endregion
	}
	#endregion
}
