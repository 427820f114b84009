/*
 * Every call to the application server passes through ServerOperation. A condition table is copied
 * into a request DataSet as QueryCondition and handed to Server.Execute, and the answer counts as
 * success when it has no Exception table. ConditionTable builds those Name/Value tables, Security
 * uses them for Sys_RightCheck, and MoneyDeci rounds amounts.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ZENLEREX.AppServer;

namespace ZENLEREX.Win.Common
{
	/// <summary>
	/// 公共函数
	/// </summary>
	public class CommonFunction
	{
		//对应用服务器的调用都经过此方法：成功返回 true；失败时应答的第一个表为 Exception
		public static bool ServerOperation(string OperationCode, DataSet Request, out DataSet Answer)
		{
			Answer = Server.Execute(OperationCode, Request);
			return !Answer.Tables.Contains("Exception");
		}

		//以条件表（Name、Value）为请求调用应用服务器
		public static bool ServerOperation(string OperationCode, DataTable Condition, out DataSet Answer)
		{
			DataSet Request = new DataSet();
			if (Condition != null)
			{
				// Copied because a DataTable can belong to only one DataSet, and renaming it in
				// place would also rename the caller's table.
				DataTable QueryDt = Condition.Copy();
				QueryDt.TableName = "QueryCondition";
				Request.Tables.Add(QueryDt);
			}
			return ServerOperation(OperationCode, Request, out Answer);
		}

		//由名称、值依次排列的参数生成条件表
		public static DataTable ConditionTable(params string[] NameValue)
		{
			DataTable QueryDt = new DataTable("QueryCondition");
			QueryDt.Columns.Add("Name");
			QueryDt.Columns.Add("Value");
			// Reads the arguments in pairs; an odd last name is dropped, and no arguments give an
			// empty table.
			for (int i = 0; i + 1 < NameValue.Length; i += 2)
				QueryDt.Rows.Add(NameValue[i], NameValue[i + 1]);
			return QueryDt;
		}

		//权限验证：当前操作员无此权限时提示并返回 false
		public static bool Security(string RightCode)
		{
			DataSet Answer;
			if (ServerOperation("Sys_RightCheck", ConditionTable("UserCode", StaticVariable.OperationUserCode, "RightCode", RightCode), out Answer))
				return true;
			MessageWindow.Show(Answer.Tables["Exception"].Rows[0]["Message"].ToString(), StaticVariable.MessageBoxTitle,
				MessageBoxButtons.OK, MessageBoxIcon.Stop);
			return false;
		}

		//金额按两位小数四舍五入，加 0.00m 使结果总带两位小数
		public static decimal MoneyDeci(decimal Money)
		{
			// For example 2.345 gives 2.35, -2.345 gives -2.35 and 5 gives 5.00.
			return decimal.Round(Money, 2, MidpointRounding.AwayFromZero) + 0.00m;
		}
	}
}
