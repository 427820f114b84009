// 应用服务器的替身（stand-in for the application server）：真正的应用服务器不在本项目中。
// 客户端框架经 ZENLEREX.Win.Common.CommonFunction.ServerOperation 把操作编码和请求 DataSet 交给
// Server.Execute，得到应答 DataSet。数据保存在程序目录下的 ServerData.xml（含架构），每次变更后写回。
using System;
using System.Data;
using System.IO;

namespace ZENLEREX.AppServer
{
	/// <summary>
	/// 应用服务器替身：按操作编码执行请求
	/// </summary>
	public static class Server
	{
		private static DataSet Data;

		private static string DataFile
		{
			get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerData.xml"); }
		}

		//请求和应答都是副本，如同经过网络
		public static DataSet Execute(string OperationCode, DataSet Request)
		{
			if (Data == null)
			{
				Data = new DataSet();
				Data.ReadXml(DataFile, XmlReadMode.ReadSchema);
			}
			Request = Request.Copy();
			try
			{
				DataSet Answer = Operation(OperationCode, Request);
				if (Data.HasChanges())
				{
					Data.AcceptChanges();
					Data.WriteXml(DataFile, XmlWriteMode.WriteSchema);
				}
				return Answer;
			}
			catch (ApplicationException ex)
			{
				Data.RejectChanges();
				DataSet Answer = new DataSet();
				Answer.Tables.Add("Exception").Columns.Add("Message");
				Answer.Tables[0].Rows.Add(ex.Message);
				return Answer;
			}
		}

		private static DataSet Operation(string OperationCode, DataSet Request)
		{
			DataTable Note = Data.Tables["Note"];
			DataRow NoteRow;
			switch (OperationCode)
			{
				case "Sys_GetBillIdCode":		//取单号
					string Month = Value(Request, "BillDate").Replace("-", "").PadRight(6).Substring(0, 6);
					string NumberCode = Value(Request, "NumberCode");
					DataTable IdCode = new DataTable("ReturnTable");
					IdCode.Columns.Add("BillId");
					IdCode.Columns.Add("BillCode");
					IdCode.Rows.Add(NextNumber("BillId").ToString(),
						NumberCode + Month + NextNumber(NumberCode + "|" + Value(Request, "UnitID") + "|" + Month).ToString("0000"));
					return Answer(IdCode);
				case "Sys_RightCheck":			//权限验证
					if (Query(Data.Tables["UserRight"], Request, "ReturnTable").Rows.Count == 0)	//条件为 UserCode、RightCode
						throw new ApplicationException("当前操作员没有此操作的权限！");
					return Answer(null);
				case "Sys_CodeQuery":			//代码查询：不给代码时返回整个代码表
					DataTable Code = Data.Tables[Value(Request, "Table")];
					if (Code == null)
						throw new ApplicationException("代码表不存在！");
					string CodeValue = Value(Request, "Code");
					DataTable CodeRows = Code.Clone();
					foreach (DataRow Dr in Code.Rows)
						if (CodeValue == "" || Dr[0].ToString() == CodeValue)
							CodeRows.ImportRow(Dr);
					if (CodeRows.Rows.Count == 0)
						throw new ApplicationException("代码[" + CodeValue + "]不存在！");
					return Answer(CodeRows);
				case "Ap_Note_ConditionQuery":
					return Answer(Query(Note, Request, "ReturnTable"));
				case "Ap_Note_QueryOne":
					DataTable One = Note.Clone();
					One.TableName = "MainTable";
					One.Columns.Add("CheckerName");
					One.ImportRow(Find(Note, "NoteID", Value(Request, "NoteID"), "单据不存在！"));
					DataRow User = Find(Data.Tables["User"], "UserCode", One.Rows[0]["Checker"].ToString(), null);
					One.Rows[0]["CheckerName"] = User == null ? "" : User["UserName"];
					return Answer(One);
				case "Ap_Note_Insert":
					DataRow Input = Request.Tables["MainTable"].Rows[0];
					if (Find(Note, "NoteID", Input["NoteID"].ToString(), null) != null
						|| Find(Note, "NoteCode", Input["NoteCode"].ToString(), null) != null)
						throw new ApplicationException("票据编号已存在！");
					NoteRow = Note.NewRow();
					Fill(NoteRow, Input);
					Note.Rows.Add(NoteRow);
					NoteRow["NoteCloseTypeCode"] = "01";
					return Answer(null);
				case "Ap_Note_Update":
					Fill(Unchecked(Request.Tables["MainTable"].Rows[0]["NoteID"].ToString(), "当前单据已审核,不能修改！"),
						Request.Tables["MainTable"].Rows[0]);
					return Answer(null);
				case "Ap_Note_Delete":
					Unchecked(Value(Request, "NoteID"), "当前单据已审核,不能删除！").Delete();
					return Answer(null);
				case "Ap_Note_Check":
					NoteRow = Unchecked(Value(Request, "NoteID"), "当前单据已审核！");
					NoteRow["Checker"] = Value(Request, "Checker");
					NoteRow["CheckDate"] = Value(Request, "CheckDate");
					return Answer(null);
				case "Ap_Note_AbandonCheck":
					NoteRow = Find(Note, "NoteID", Value(Request, "NoteID"), "单据不存在！");
					if (!Checked(NoteRow))
						throw new ApplicationException("当前单据未审核,不能弃审！");
					if (NoteRow["NoteCloseTypeCode"].ToString() != "01")
						throw new ApplicationException("应付票据已付款或已转出,不能弃审！");
					NoteRow["Checker"] = "";
					NoteRow["CheckDate"] = "";
					return Answer(null);
				case "Ap_NoteEncash_Insert":	//付款
					Input = Request.Tables["MainTable"].Rows[0];
					CloseNote(Input, "02", Input["NoteCloseID"].ToString(), Input["NoteCloseCode"].ToString());
					return Answer(null);
				case "Ap_NoteEncash_CancelInsert":	//弃付
					DataRow CloseRow = Find(Data.Tables["NoteClose"], "NoteCloseID", Value(Request, "NoteCloseID"), "付款记录不存在！");
					if (CloseRow["NoteCloseTypeCode"].ToString() != "02")
						throw new ApplicationException("付款记录不存在！");
					ReopenNote(CloseRow);
					return Answer(null);
				case "Ap_Note_TurnOut":			//转出
					CloseNote(Request.Tables["MainTable"].Rows[0], "03", NextNumber("BillId").ToString(), "");
					return Answer(null);
				case "Ap_Note_TurnIn":			//退回
					NoteRow = Find(Note, "NoteID", Value(Request, "NoteID"), "单据不存在！");
					if (NoteRow["NoteCloseTypeCode"].ToString() != "03")
						throw new ApplicationException("应付票据未转出,不能退回！");
					ReopenNote(Find(Data.Tables["NoteClose"], "NoteCloseID", NoteRow["NoteCloseID"].ToString(), "转出记录不存在！"));
					return Answer(null);
				case "Ap_NoteCh_QueryOne":
					DataTable Close = Query(CloseJoinNote(), Request, "MainTable");
					if (Close.Rows.Count == 0)
						throw new ApplicationException("单据不存在！");
					return Answer(Close);
				case "Ap_NoteCh_ConditionQuery":
					return Answer(Query(CloseJoinNote(), Request, "ReturnTable"));
				case "Ap_Note_ApQueryOperation":	//付款申请单
					return Answer(Query(Data.Tables["PayApply"], Request, "ReturnTable"));
			}
			throw new ApplicationException("应用服务器没有操作[" + OperationCode + "]！");
		}

		//请求条件表中名为 Name 的值，没有时为空串
		private static string Value(DataSet Request, string Name)
		{
			if (Request.Tables.Contains("QueryCondition"))
				foreach (DataRow Dr in Request.Tables["QueryCondition"].Rows)
					if (Dr["Name"].ToString() == Name)
						return Dr["Value"].ToString().Trim();
			return "";
		}

		//成功的应答：一个结果表（MainTable 或 ReturnTable），或者没有表
		private static DataSet Answer(DataTable Result)
		{
			DataSet Ds = new DataSet();
			if (Result != null)
				Ds.Tables.Add(Result);
			return Ds;
		}

		//Column 列等于 Value 的第一行；没有时 Message 为空返回 null，否则报错
		private static DataRow Find(DataTable Table, string Column, string Value, string Message)
		{
			foreach (DataRow Dr in Table.Rows)
				if (Dr.RowState != DataRowState.Deleted && Dr[Column].ToString() == Value)
					return Dr;
			if (Message != null)
				throw new ApplicationException(Message);
			return null;
		}

		//按条件（Name、Value，可有 Operator：=、>=、<=）筛选，结果为名为 TableName 的新表
		private static DataTable Query(DataTable Table, DataSet Request, string TableName)
		{
			DataTable Result = Table.Clone();
			Result.TableName = TableName;
			foreach (DataRow Dr in Table.Rows)
			{
				bool Match = true;
				if (Request.Tables.Contains("QueryCondition"))
					foreach (DataRow Condition in Request.Tables["QueryCondition"].Rows)
					{
						string Operator = Condition.Table.Columns.Contains("Operator") ? Condition["Operator"].ToString() : "=";
						int Compare = string.CompareOrdinal(Dr[Condition["Name"].ToString()].ToString(), Condition["Value"].ToString().Trim());
						Match &= Operator == ">=" ? Compare >= 0 : Operator == "<=" ? Compare <= 0 : Compare == 0;
					}
				if (Match)
					Result.ImportRow(Dr);
			}
			return Result;
		}

		private static bool Checked(DataRow NoteRow)
		{
			return NoteRow["Checker"].ToString().Trim() != "";
		}

		//存在且未审核的票据
		private static DataRow Unchecked(string NoteID, string Message)
		{
			DataRow NoteRow = Find(Data.Tables["Note"], "NoteID", NoteID, "单据不存在！");
			if (Checked(NoteRow))
				throw new ApplicationException(Message);
			return NoteRow;
		}

		//把表单行中与票据同名的列写入票据
		private static void Fill(DataRow NoteRow, DataRow Input)
		{
			foreach (DataColumn Column in Input.Table.Columns)
				if (NoteRow.Table.Columns.Contains(Column.ColumnName))
					NoteRow[Column.ColumnName] = Input[Column];
		}

		//付款或转出：已审核、状态 01 的票据生成一条变动记录，票据改为该状态
		private static void CloseNote(DataRow Input, string CloseType, string NoteCloseID, string NoteCloseCode)
		{
			DataRow NoteRow = Find(Data.Tables["Note"], "NoteID", Input["NoteID"].ToString(), "单据不存在！");
			if (!Checked(NoteRow))
				throw new ApplicationException("应付票据未审核,不能做票据变动！");
			if (NoteRow["NoteCloseTypeCode"].ToString() != "01")
				throw new ApplicationException("应付票据已付款或已转出,不能做票据变动！");
			Data.Tables["NoteClose"].Rows.Add(NoteCloseID, NoteCloseCode, CloseType, NoteRow["NoteID"], Input["BillDate"]);
			NoteRow["NoteCloseTypeCode"] = CloseType;
			NoteRow["NoteCloseID"] = NoteCloseID;
		}

		//弃付或退回：删除变动记录，票据回到 01
		private static void ReopenNote(DataRow CloseRow)
		{
			DataRow NoteRow = Find(Data.Tables["Note"], "NoteID", CloseRow["NoteID"].ToString(), "单据不存在！");
			NoteRow["NoteCloseTypeCode"] = "01";
			NoteRow["NoteCloseID"] = "";
			CloseRow.Delete();
		}

		//变动记录带上其票据的各列（同名列以变动记录为准）
		private static DataTable CloseJoinNote()
		{
			DataTable Note = Data.Tables["Note"];
			DataTable Close = Data.Tables["NoteClose"].Copy();
			foreach (DataColumn Column in Note.Columns)
				if (!Close.Columns.Contains(Column.ColumnName))
					Close.Columns.Add(Column.ColumnName);
			foreach (DataRow CloseRow in Close.Rows)
			{
				DataRow NoteRow = Find(Note, "NoteID", CloseRow["NoteID"].ToString(), null);
				foreach (DataColumn Column in Note.Columns)
					if (CloseRow[Column.ColumnName] == DBNull.Value)
						CloseRow[Column.ColumnName] = NoteRow[Column];
			}
			return Close;
		}

		//取号：按 Key 递增的序号
		private static int NextNumber(string Key)
		{
			DataRow Dr = Find(Data.Tables["BillNumber"], "NumberKey", Key, null);
			if (Dr == null)
				Dr = Data.Tables["BillNumber"].Rows.Add(Key, "0");
			Dr["LastNumber"] = (int.Parse(Dr["LastNumber"].ToString()) + 1).ToString();
			return int.Parse(Dr["LastNumber"].ToString());
		}
	}
}
