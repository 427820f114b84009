/*
 * Helpers that drive the WinForms program like a user: they open forms from the main window's
 * menu, click toolbar buttons, type into fields, send keys, and read field values and button
 * states. Modal runs a step while a timer answers each modal form it opens, so tests can pass
 * through message boxes and dialogs without blocking. Tests run one at a time because the user
 * code, the main window and the open forms are shared static state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZENLEREX.Win.Common;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZENLEREX.Client.Ap.Tests
{
	/// <summary>
	/// 测试辅助：像用户一样操作窗体，并应答操作中打开的模态窗体
	/// </summary>
	internal static class Ui
	{
		/// <summary>
		/// Every test runs as admin unless it switches the user and restores it.
		/// </summary>
		static Ui()
		{
			StaticVariable.OperationUserCode = "admin";
			StaticVariable.OperationUserName = "管理员";
		}

		//执行 Step；其间每打开一个模态窗体（消息框、对话框），依次交给 Answers 处理，多出的按“确定”关闭。
		//返回各模态窗体的文字：消息框为其消息，其它为标题
		public static List<string> Modal(Action Step, params Action<Form>[] Answers)
		{
			List<string> Seen = new List<string>();
			List<Form> Done = Application.OpenForms.Cast<Form>().ToList();	//已打开的不算
			// A WinForms timer ticks on the UI thread, and a modal form runs its own message loop,
			// so ticks still fire while Step is blocked in a dialog or message box.
			Timer Ticker = new Timer();
			Ticker.Interval = 50;
			Ticker.Tick += delegate
			{
				foreach (Form Open in Application.OpenForms.Cast<Form>().ToList())
					if (Open.Modal && Open.Visible && !Done.Contains(Open))
					{
						Done.Add(Open);
						// A form with a private msgbox_text field counts as a message box and
						// reports that text; any other form reports its title.
						FieldInfo Message = Open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
						Seen.Add(Message != null ? (string)Message.GetValue(Open) : Open.Text);
						// Answers are used in the order the forms appear: the first modal form
						// gets Answers[0], and any form beyond them is closed by setting
						// DialogResult to OK.
						if (Seen.Count <= Answers.Length)
							Answers[Seen.Count - 1](Open);
						else
							Open.DialogResult = DialogResult.OK;
					}
			};
			Ticker.Start();
			try
			{
				Step();
			}
			finally
			{
				// Disposing in finally stops the answering once Step returns or throws.
				Ticker.Dispose();
			}
			return Seen;
		}

		/// <summary>
		/// Created on the first Open and kept for all later tests.
		/// </summary>
		private static MainWindow Main;

		//从主窗口的菜单打开一个窗体，像程序本身那样
		public static T Open<T>(string MenuText) where T : Form
		{
			if (Main == null)
			{
				Main = new MainWindow();
				Main.Show();
			}
			foreach (MenuItem Item in Main.Menu.MenuItems[0].MenuItems)
				if (Item.Text == MenuText)
					Item.PerformClick();
			// The newest form of type T is the one the menu item just opened.
			return Application.OpenForms.OfType<T>().Last();
		}

		//点击工具栏按钮：按钮须可用
		public static void Click(Form Window, string ButtonText)
		{
			ToolBar Bar = Window.Controls.OfType<ToolBar>().First();
			ToolBarButton Button = Bar.Buttons.Cast<ToolBarButton>().First(b => b.Text == ButtonText);
			Assert.True(Button.Enabled && Button.Visible, ButtonText + " 不可用");
			// OnButtonClick is protected, so it is called by reflection to raise the toolbar's
			// ButtonClick the way a real click would.
			typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(Bar, new object[] { new ToolBarButtonClickEventArgs(Button) });
		}

		public static bool Enabled(Form Window, string ButtonText)
		{
			return Window.Controls.OfType<ToolBar>().First().Buttons.Cast<ToolBarButton>().First(b => b.Text == ButtonText).Enabled;
		}

		//按键：先给窗体（KeyPreview）
		public static void Key(Form Window, Keys KeyData)
		{
			// Raises KeyDown on the form itself, so only keys the form handles take effect.
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(Window, new object[] { new KeyEventArgs(KeyData) });
		}

		//按下 Ctrl 与一个键（X 的键名），由 xdotool 作为真实的键盘输入送给获得焦点的窗体
		public static void CtrlKey(Form Window, string Key)
		{
			Window.Activate();
			System.Diagnostics.Process.Start("xdotool", "key ctrl+" + Key).WaitForExit();
			// Pumps messages for about half a second (25 × 20 ms) so the form processes the key
			// before the caller checks the result.
			for (int i = 0; i < 25; i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}

		//点击对话框中的按钮
		public static void Press(Form Window, string ButtonName)
		{
			((Button)Input(Window, ButtonName)).PerformClick();
		}

		public static Control Input(Form Window, string Name)
		{
			// Searches all nested controls; an unknown name throws IndexOutOfRangeException.
			return Window.Controls.Find(Name, true)[0];
		}

		//字段的值：下拉框为所选代码
		public static string Field(Form Window, string Name)
		{
			ComboBox Combo = Input(Window, Name) as ComboBox;
			// Convert.ToString gives an empty string when nothing is selected.
			return Combo == null ? Input(Window, Name).Text : Convert.ToString(Combo.SelectedValue);
		}

		//在字段中输入文字后离开该字段
		public static void Type(Form Window, string Name, string Text)
		{
			Control Field = Input(Window, Name);
			Window.Activate();
			Assert.True(Field.Focus(), Name + " 不能获得焦点");
			Field.Text = Text;
			// Moving focus on runs the form's leave-time checks, which the tests rely on for
			// lookups, conversions and refusals.
			Window.SelectNextControl(Field, true, true, true, true);
			Application.DoEvents();
		}

		//应答：消息框或对话框按给定结果关闭
		public static Action<Form> Answer(DialogResult Result)
		{
			return Open => Open.DialogResult = Result;
		}
	}
}
