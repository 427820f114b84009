/*
 * Runs a selection dialog over FrmBillDataSourceConsult that queries Ap_Note_ApQueryOperation into
 * ReturnTable. On OK it validates the grid and returns the grid's table to the caller through
 * SelectData, then closes.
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
	/// Ap_NoteBillRefer 的摘要说明。
	/// </summary>
	public class Ap_NoteBillRefer : ZENLEREX.Win.Frm.FrmBillDataSourceConsult
	{
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Ap_NoteBillRefer()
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
            this.AllSelectButton.Name = "AllSelectButton";
            this.AllClearButton.Name = "AllClearButton";
            this.OkButton.Name = "OkButton";
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            this.CancelOperationButton.Name = "CancelOperationButton";
            this.QueryButton.Name = "QueryButton";
            // 
            // Ap_NoteBillRefer
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(592, 325);
            this.InputTextStylesCode = "Ap_NoteBillRefer";
            this.Name = "Ap_NoteBillRefer";
            this.QueryReturnTableName = "ReturnTable";
            this.ServerQueryOperationObjectCode = "Ap_Note_ApQueryOperation";
        }
		#endregion

		#region 窗体按钮动作
		private void OkButton_Click(object sender, System.EventArgs e)
		{
			//验证合法性
			if (((GridInput)this.FindControl(GridName)).DataValidity() == false)
				return ;
			DataTable source;
			source = ((GridInput)this.FindControl(GridName)).GridDataSource;
			// An empty grid keeps the dialog open with an error, so SelectData is set only when
			// there is at least one row.
			if (source.Rows.Count == 0)
				MessageWindow.Show("请选定一条付款申请单分录！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			else
			{
				// The caller reads the chosen rows from SelectData after the dialog closes; a
				// dialog closed any other way leaves SelectData unset here.
				this.SelectData = new DataSet();
				this.SelectData.Tables.Add(source);
				this.Close();
			}
		}
		#endregion
	}
}
