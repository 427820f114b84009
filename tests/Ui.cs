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
			List<Form> Done = new List<Form>();
			Timer Ticker = new Timer();
			Ticker.Interval = 50;
			Ticker.Tick += delegate
			{
				foreach (Form Open in Application.OpenForms.Cast<Form>().ToList())
					if (Open.Modal && Open.Visible && !Done.Contains(Open))
					{
						Done.Add(Open);
						FieldInfo Message = Open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
						Seen.Add(Message != null ? (string)Message.GetValue(Open) : Open.Text);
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
				Ticker.Dispose();
			}
			return Seen;
		}

		//应答：消息框或对话框按给定结果关闭
		public static Action<Form> Answer(DialogResult Result)
		{
			return Open => Open.DialogResult = Result;
		}
	}
}
