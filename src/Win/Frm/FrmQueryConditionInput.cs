/*
 * Dialog for entering query conditions. Setting the style builds the fields, places the OK and
 * Default buttons below them and fills in defaults. CreateQueryConditionString validates the
 * fields and stores both the condition table and its readable title.
 */
using System.Data;
using System.Windows.Forms;

namespace ZENLEREX.Win.Frm
{
	/// <summary>
	/// 查询条件输入窗体：确定时由输入生成 QueryCondition 和 TitleCondition；未确定时 QueryCondition 为 null
	/// </summary>
	public class FrmQueryConditionInput : Form
	{
		protected Button OkButton;
		protected Button DefaultButton;

		public DataTable QueryCondition { get; set; }
		public string TitleCondition { get; set; }

		public FrmQueryConditionInput()
		{
			this.OkButton = new Button();
			this.OkButton.Name = "OkButton";
			this.OkButton.Text = "确定";
			this.DefaultButton = new Button();
			this.DefaultButton.Name = "DefaultButton";
			this.DefaultButton.Text = "默认";
			this.Controls.Add(this.OkButton);
			this.Controls.Add(this.DefaultButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterParent;
		}

		//设置样式即建立其条件输入控件，取默认值；按钮在输入之下
		public string InputControlsStylesCode
		{
			set
			{
				// CreateControls returns the bottom of the last field row, so the buttons sit 10
				// pixels under it.
				int Bottom = InputStyle.CreateControls(this, value, 10);
				this.OkButton.SetBounds(90, Bottom + 10, 80, 26);
				this.DefaultButton.SetBounds(180, Bottom + 10, 80, 26);
				InputControlResume();
			}
		}

		//输入恢复为默认值
		public void InputControlResume()
		{
			foreach (Control Input in InputStyle.Inputs(this))
				InputStyle.SetDefault(Input);
		}

		//检查输入，生成查询条件和条件说明；输入有误时提示并返回 false
		public bool CreateQueryConditionString()
		{
			DataTable Condition;
			string Title;
			// On failure QueryCondition and TitleCondition keep their earlier values, and the
			// message has already been shown.
			if (!InputStyle.CreateCondition(this, out Condition, out Title))
				return false;
			QueryCondition = Condition;
			TitleCondition = Title;
			return true;
		}
	}
}
