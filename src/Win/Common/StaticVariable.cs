using System;

namespace ZENLEREX.Win.Common
{
	/// <summary>
	/// 单据窗体的操作状态
	/// </summary>
	public enum OperationStateSetting
	{
		/// <summary>
		/// FrmBill stores the state as an int, so these numbers must stay as they are.
		/// </summary>
		InputAdd = 0,		//输入新增状态
		InputUpdate = 1,	//输入修改状态
		BrowseState = 2		//浏览状态
	}

	/// <summary>
	/// 客户端的全局变量
	/// </summary>
	public class StaticVariable
	{
		public static string MessageBoxTitle = "系统提示";
		public static string OperationUserCode = "";		//操作员编码
		public static string OperationUserName = "";		//操作员名称

		//当前日期时间
		public static DateTime NewDateTime
		{
			// Local time, read anew on every access, so two reads can differ.
			get { return DateTime.Now; }
		}
	}
}
