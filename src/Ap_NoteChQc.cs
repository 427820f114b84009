/*
 * Collects query conditions for the note close list. OK closes the dialog only when the base class
 * manages to build a condition string. Default restores the input controls through
 * InputControlResume. The list form reads QueryCondition and TitleCondition once ShowDialog
 * returns.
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
	/// Ap_NoteChQc 的摘要说明。
	/// </summary>
	public class Ap_NoteChQc : ZENLEREX.Win.Frm.FrmQueryConditionInput
    {
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Ap_NoteChQc()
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
            this.SuspendLayout();
            // 
            // OkButton
            // 
            this.OkButton.Visible = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // DefaultButton
            // 
            this.DefaultButton.Visible = true;
            this.DefaultButton.Click += new System.EventHandler(this.DefaultButton_Click);
            // 
            // Ap_NoteChQc
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(346, 229);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.OkButton,
            this.DefaultButton});
            this.InputControlsStylesCode = "Ap_NoteChQc";
            this.Name = "Ap_NoteChQc";
            this.ResumeLayout(false);

        }
		#endregion

		private void DefaultButton_Click(object sender, System.EventArgs e)
		{
			base.InputControlResume();		
		}

		private void OkButton_Click(object sender, System.EventArgs e)
		{
            // If the condition string cannot be built, the dialog stays open so the input can be
            // corrected.
            if (base.CreateQueryConditionString() == true)
            {
                this.Close();
            }	
		}
	}
}
