/*
 * Starts the client. The operator code comes from the UserCode app setting, and the operator name
 * from a Sys_CodeQuery on the User table; the name stays empty if that call fails. The main window
 * then runs. Its menu opens either the note change list or the note bill form, which gets as
 * paging data whatever Ap_Note_ConditionQuery returns for an empty condition.
 */
using System;
using System.Configuration;
using System.Data;
using System.Windows.Forms;
using ZENLEREX.Win.Common;

namespace ZENLEREX.Client.Ap
{
	/// <summary>
	/// 程序入口：设置操作员，运行主窗口
	/// </summary>
	public class Program
	{
		[STAThread]
		static void Main()
		{
			StaticVariable.OperationUserCode = ConfigurationManager.AppSettings["UserCode"];
			DataSet UserDs;
			if (CommonFunction.ServerOperation("Sys_CodeQuery", CommonFunction.ConditionTable("Table", "User", "Code", StaticVariable.OperationUserCode), out UserDs))
				StaticVariable.OperationUserName = UserDs.Tables[0].Rows[0]["UserName"].ToString();
			Application.Run(new MainWindow());
		}
	}

	/// <summary>
	/// 主窗口：菜单打开应付票据的各窗体
	/// </summary>
	public class MainWindow : Form
	{
		public MainWindow()
		{
			this.Text = "应付票据";
			this.ClientSize = new System.Drawing.Size(800, 500);
			this.Menu = new MainMenu(new MenuItem[] {
				new MenuItem("应付票据(&P)", new MenuItem[] {
					new MenuItem("应付票据录入(&B)", new EventHandler(NoteBillMenu_Click)),
					new MenuItem("应付票据变动列表(&L)", delegate { new Ap_NoteChList().Show(); })
				})});
		}

		//打开应付票据，以应用服务器中的全部票据作为其翻页数据
		private void NoteBillMenu_Click(object sender, EventArgs e)
		{
			Ap_NoteBill BillForm = new Ap_NoteBill();
			DataSet NoteDs;
			// On failure QueryData stays null, so the bill form's page buttons have nothing to
			// move through until a new bill is saved.
			if (CommonFunction.ServerOperation("Ap_Note_ConditionQuery", CommonFunction.ConditionTable(), out NoteDs))
				BillForm.QueryData = NoteDs.Tables["ReturnTable"];
			BillForm.Show();
		}
	}
}
