/*
 * Drives the note bill form the way a user would, through its toolbar, keys and modal dialogs via
 * the Ui helpers, and checks fields, button states and messages after each step. NewNote and
 * ClosedNote build saved, approved, and paid or transferred notes that other tests, including the
 * list tests, start from. Saved notes stay for later tests and for later openings of the form, so
 * paging reads its positions from QueryData instead of fixed numbers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

namespace ZENLEREX.Client.Ap.Tests
{
	public class NoteBillTests
	{
		//新增一张人民币票据并保存
		internal static Ap_NoteBill NewNote()
		{
			Ap_NoteBill Bill = Ui.Open<Ap_NoteBill>("应付票据录入(&B)");
			Ui.Click(Bill, "新增");
			Ui.Type(Bill, "SupplierCode", "S001");
			Ui.Type(Bill, "BillMoney", "500");
			// Saving must raise no message box, so Modal returns an empty list when it succeeds.
			Assert.Empty(Ui.Modal(() => Ui.Click(Bill, "保存")));
			return Bill;
		}

		//新增、审核一张票据，再付款或转出（ButtonText 为“付款”或“转出”），在其窗体中保存
		internal static Ap_NoteBill ClosedNote(string ButtonText)
		{
			Ap_NoteBill Bill = NewNote();
			Ui.Click(Bill, "审核");
			// The pay or transfer form opens modally; the answer saves it and then exits, which
			// hands control back to the bill.
			Ui.Modal(() => Ui.Click(Bill, ButtonText), Dialog =>
			{
				Ui.Click(Dialog, "保存");
				Ui.Click(Dialog, "退出");
			});
			return Bill;
		}

		[Fact]
		public void AddFetchesANumberConvertsTheCurrencyAndSaves()
		{
			Ap_NoteBill Bill = Ui.Open<Ap_NoteBill>("应付票据录入(&B)");
			// F5 acts as 新增: it fetches a note number made of a fixed prefix and the current
			// yyyyMM, and fills in defaults for company, date, currency and rate.
			Ui.Key(Bill, Keys.F5);
			Assert.StartsWith("0301" + DateTime.Today.ToString("yyyyMM"), Ui.Field(Bill, "NoteCode"));
			Assert.Equal("01", Ui.Field(Bill, "CompanyID"));
			Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Ui.Field(Bill, "BillDate"));
			Assert.Equal("RMB", Ui.Field(Bill, "ForeignCurrCode"));
			Assert.Equal("1", Ui.Field(Bill, "AccRate"));
			// For the default currency the rate is fixed at 1 and read only.
			Assert.True(((TextBox)Ui.Input(Bill, "AccRate")).ReadOnly);
			// Leaving the currency field looks up its rate: USD gives 7.1 and unlocks the rate for
			// editing.
			Ui.Type(Bill, "ForeignCurrCode", "USD");
			Assert.Equal("7.1", Ui.Field(Bill, "AccRate"));
			Assert.False(((TextBox)Ui.Input(Bill, "AccRate")).ReadOnly);
			Ui.Type(Bill, "BillMoney", "1000");
			Ui.Type(Bill, "InterestMoney", "10");
			// Amounts are converted by the rate and shown with two decimals: 1000 × 7.1 = 7100.00
			// and 10 × 7.1 = 71.00.
			Assert.Equal("7100.00", Ui.Field(Bill, "CapBillMoney"));
			Assert.Equal("71.00", Ui.Field(Bill, "CapInterestMoney"));
			Ui.Type(Bill, "SupplierCode", "S002");
			// F6 saves; the form then leaves edit mode, so approval is offered, save is disabled
			// and the amount is locked.
			Assert.Empty(Ui.Modal(() => Ui.Key(Bill, Keys.F6)));
			Assert.True(Ui.Enabled(Bill, "审核"));
			Assert.False(Ui.Enabled(Bill, "保存"));
			Assert.True(((TextBox)Ui.Input(Bill, "BillMoney")).ReadOnly);
			Ui.Click(Bill, "退出");
			// Reopening from the menu and moving to the last note reads back the saved note, with
			// close type 01 for a note never paid or transferred.
			Bill = Ui.Open<Ap_NoteBill>("应付票据录入(&B)");
			Ui.Click(Bill, "末张");
			Assert.Equal("01", Ui.Field(Bill, "NoteCloseTypeCode"));
			Assert.Equal("7100.00", Ui.Field(Bill, "CapBillMoney"));
			Ui.Click(Bill, "退出");
			// 退出 closes and disposes the form rather than hiding it.
			Assert.True(Bill.IsDisposed);
		}
		[Fact]
		public void AddRefusesMissingAndWrongInput()
		{
			Ap_NoteBill Bill = Ui.Open<Ap_NoteBill>("应付票据录入(&B)");
			Ui.Click(Bill, "新增");
			// An unknown code is refused on leaving the field, and the field falls back to its
			// previous value: RMB here, empty for the supplier.
			Assert.Equal(new[] { "代码[EUR]不存在！" }, Ui.Modal(() => Ui.Type(Bill, "ForeignCurrCode", "EUR")));
			Assert.Equal("RMB", Ui.Field(Bill, "ForeignCurrCode"));
			Assert.Equal(new[] { "代码[S999]不存在！" }, Ui.Modal(() => Ui.Type(Bill, "SupplierCode", "S999")));
			Assert.Equal("", Ui.Field(Bill, "SupplierCode"));
			// A non-numeric amount is refused and cleared.
			Assert.Equal(new[] { "票面金额必须是数字！" }, Ui.Modal(() => Ui.Type(Bill, "BillMoney", "12a")));
			Assert.Equal("", Ui.Field(Bill, "BillMoney"));
			Ui.Type(Bill, "BillMoney", "100");
			Assert.Equal(new[] { "供应商不能为空！" }, Ui.Modal(() => Ui.Click(Bill, "保存")));
			Ui.Type(Bill, "SupplierCode", "S001");
			Ui.Type(Bill, "ExpireDate", DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
			// An expiry date before the bill date is refused; the form stays in edit mode with
			// save enabled and no query condition set.
			Assert.Equal(new[] { "到期日期不能小于签发日期！" }, Ui.Modal(() => Ui.Click(Bill, "保存")));
			Assert.True(Ui.Enabled(Bill, "保存"));
			Assert.Null(Bill.QueryCondition);
			Ui.Click(Bill, "放弃");
			Bill.Close();
		}

		[Fact]
		public void ReferFillsTheBillFromTheTickedPaymentApplication()
		{
			Ap_NoteBill Bill = Ui.Open<Ap_NoteBill>("应付票据录入(&B)");
			Ui.Click(Bill, "新增");
			string NoteCode = Ui.Field(Bill, "NoteCode");
			// Cancelling the reference dialog leaves the bill untouched.
			Ui.Modal(() => Ui.Click(Bill, "引用"), Dialog => Ui.Press(Dialog, "CancelOperationButton"));
			Assert.Equal("", Ui.Field(Bill, "PayApplyCode"));
			Ui.Modal(() => Ui.Click(Bill, "引用"), Dialog =>
			{
				// Each button and the grid must lie fully inside the dialog's client area.
				foreach (string Name in new[] { "QueryButton", "AllSelectButton", "AllClearButton", "OkButton", "CancelOperationButton", "gridQuery1" })
					Assert.True(Dialog.ClientRectangle.Contains(Ui.Input(Dialog, Name).Bounds), Name + " 不在窗体内");
				// OK with no line ticked shows a message and keeps the dialog open.
				Assert.Equal(new[] { "请选定一条付款申请单分录！" }, Ui.Modal(() => Ui.Press(Dialog, "OkButton")));
				Assert.True(Dialog.Visible);
				Ui.Press(Dialog, "QueryButton");
				DataGridView Grid = (DataGridView)Ui.Input(Dialog, "gridQuery1");
				// The query lists the two payment applications in the test data; select all ticks
				// both, clear all unticks both, and then only the second is ticked.
				Assert.Equal(2, Grid.Rows.Count);
				Ui.Press(Dialog, "AllSelectButton");
				Assert.True((bool)Grid.Rows[0].Cells["选择"].Value && (bool)Grid.Rows[1].Cells["选择"].Value);
				Ui.Press(Dialog, "AllClearButton");
				Grid.Rows[1].Cells["选择"].Value = true;
				Ui.Press(Dialog, "OkButton");
			});
			// The bill takes the application code, company and amount from the ticked line and
			// keeps the note number fetched by 新增. Company and supplier are locked, while the rate
			// stays editable.
			Assert.Equal("FK2026120002", Ui.Field(Bill, "PayApplyCode"));
			Assert.Equal("02", Ui.Field(Bill, "CompanyID"));
			Assert.Equal("2000", Ui.Field(Bill, "BillMoney"));
			Assert.Equal(NoteCode, Ui.Field(Bill, "NoteCode"));
			Assert.False(Ui.Input(Bill, "CompanyID").Enabled);
			Assert.True(((TextBox)Ui.Input(Bill, "SupplierCode")).ReadOnly);
			Assert.False(((TextBox)Ui.Input(Bill, "AccRate")).ReadOnly);
			Assert.Empty(Ui.Modal(() => Ui.Click(Bill, "保存")));
			Bill.Close();
		}

		[Fact]
		public void UpdateSavesAndIsRefusedForAnApprovedNote()
		{
			Ap_NoteBill Bill = NewNote();
			// F3 acts as 修改 and reopens the saved note for editing; the converted amount follows
			// at rate 1.
			Ui.Key(Bill, Keys.F3);
			Ui.Type(Bill, "BillMoney", "800");
			Assert.Equal("800.00", Ui.Field(Bill, "CapBillMoney"));
			Ui.Key(Bill, Keys.F6);
			// Moving away and back reloads the note, which shows that 800 was stored.
			Ui.Click(Bill, "上张");
			Ui.Click(Bill, "末张");
			Assert.Equal("800", Ui.Field(Bill, "BillMoney"));
			Ui.Click(Bill, "审核");
			// An approved note can't be edited: 修改 is refused and save stays disabled.
			Assert.Equal(new[] { "当前单据已审核,不能修改！" }, Ui.Modal(() => Ui.Click(Bill, "修改")));
			Assert.False(Ui.Enabled(Bill, "保存"));
			Bill.Close();
		}

		[Fact]
		public void DeleteAsksAndRemovesTheNoteButNotAnApprovedOne()
		{
			Ap_NoteBill Bill = NewNote();
			string NoteID = Ui.Field(Bill, "NoteID");
			// The confirmation is answered No first, so the same note stays on screen.
			Assert.Equal(new[] { "是否删除当前单据？" }, Ui.Modal(() => Ui.Click(Bill, "删除"), Ui.Answer(DialogResult.No)));
			Assert.Equal(NoteID, Ui.Field(Bill, "NoteID"));
			Ui.Modal(() => Ui.Click(Bill, "删除"), Ui.Answer(DialogResult.Yes));
			// After Yes the form shows another note, and the deleted ID is gone from QueryData.
			Assert.NotEqual(NoteID, Ui.Field(Bill, "NoteID"));
			Assert.False(Bill.QueryData.Select("NoteID='" + NoteID + "'").Length > 0);
			Bill.Close();
			Bill = NewNote();
			Ui.Click(Bill, "审核");
			// An approved note can't be deleted.
			Assert.Equal(new[] { "当前单据已审核,不能删除！" }, Ui.Modal(() => Ui.Click(Bill, "删除")));
			Bill.Close();
		}

		[Fact]
		public void AbandonGoesBackToTheNoteAsLoaded()
		{
			Ap_NoteBill Bill = NewNote();
			string NoteID = Ui.Field(Bill, "NoteID");
			// 新增 followed by 放弃 drops the new entry and shows the note that was current before,
			// with its saved amount and save disabled.
			Ui.Click(Bill, "新增");
			Ui.Type(Bill, "BillMoney", "999");
			Ui.Click(Bill, "放弃");
			Assert.Equal(NoteID, Ui.Field(Bill, "NoteID"));
			Assert.Equal("500", Ui.Field(Bill, "BillMoney"));
			Assert.False(Ui.Enabled(Bill, "保存"));
			Bill.Close();
		}

		[Fact]
		public void ApproveAndUnapproveNeedTheCheckRight()
		{
			Ap_NoteBill Bill = NewNote();
			// Approval stamps the current user's code and name from StaticVariable plus a check
			// date, and enables pay and transfer.
			Ui.Click(Bill, "审核");
			Assert.Equal("admin", Ui.Field(Bill, "Checker"));
			Assert.Equal("管理员", Ui.Field(Bill, "CheckerName"));
			Assert.NotEqual("", Ui.Field(Bill, "CheckDate"));
			Assert.False(Ui.Enabled(Bill, "审核"));
			Assert.True(Ui.Enabled(Bill, "付款") && Ui.Enabled(Bill, "转出"));
			// Unapproving clears all three fields and disables 弃审 and pay again.
			Ui.Click(Bill, "弃审");
			Assert.Equal("", Ui.Field(Bill, "Checker") + Ui.Field(Bill, "CheckerName") + Ui.Field(Bill, "CheckDate"));
			Assert.False(Ui.Enabled(Bill, "弃审") || Ui.Enabled(Bill, "付款"));
			// A user without the check right is refused and the checker stays empty; finally
			// restores admin for the tests that follow.
			ZENLEREX.Win.Common.StaticVariable.OperationUserCode = "nobody";
			try
			{
				Assert.Equal(new[] { "当前操作员没有此操作的权限！" }, Ui.Modal(() => Ui.Click(Bill, "审核")));
			}
			finally
			{
				ZENLEREX.Win.Common.StaticVariable.OperationUserCode = "admin";
			}
			Assert.Equal("", Ui.Field(Bill, "Checker"));
			Bill.Close();
		}

		[Fact]
		public void PagingMovesThroughTheHandedAndSavedNotes()
		{
			// The two saved notes make sure QueryData has at least two rows for the paging steps.
			NewNote().Close();
			Ap_NoteBill Bill = NewNote();
			Bill.Close();
			Bill = Ui.Open<Ap_NoteBill>("应付票据录入(&B)");
			// QueryData holds the notes the form pages through, and Last is the index of its final
			// row.
			int Last = Bill.QueryData.Rows.Count - 1;
			Ui.Click(Bill, "首张");
			Assert.Equal(Bill.QueryData.Rows[0]["NoteID"].ToString(), Ui.Field(Bill, "NoteID"));
			Ui.Click(Bill, "下张");
			Assert.Equal(Bill.QueryData.Rows[1]["NoteID"].ToString(), Ui.Field(Bill, "NoteID"));
			Ui.Click(Bill, "上张");
			// A second 上张 while on the first note stays on it.
			Ui.Click(Bill, "上张");
			Assert.Equal(Bill.QueryData.Rows[0]["NoteID"].ToString(), Ui.Field(Bill, "NoteID"));
			Ui.Click(Bill, "末张");
			Assert.Equal(Bill.QueryData.Rows[Last]["NoteID"].ToString(), Ui.Field(Bill, "NoteID"));
			// Ctrl combinations go through CtrlKey as real keyboard input; Home, Page_Down, End
			// and Page_Up match first, next, last and previous.
			Ui.CtrlKey(Bill, "Home");
			Assert.Equal(Bill.QueryData.Rows[0]["NoteID"].ToString(), Ui.Field(Bill, "NoteID"));
			Ui.CtrlKey(Bill, "Page_Down");
			Assert.Equal(Bill.QueryData.Rows[1]["NoteID"].ToString(), Ui.Field(Bill, "NoteID"));
			Ui.CtrlKey(Bill, "End");
			Ui.CtrlKey(Bill, "Page_Up");
			Assert.Equal(Bill.QueryData.Rows[Last - 1]["NoteID"].ToString(), Ui.Field(Bill, "NoteID"));
			Ui.Click(Bill, "新增");
			Ui.Type(Bill, "SupplierCode", "S001");
			Ui.Type(Bill, "BillMoney", "1");
			// A note saved while paging is added at the end, so 末张 reaches it.
			Ui.Click(Bill, "保存");
			string Saved = Ui.Field(Bill, "NoteID");
			Ui.Click(Bill, "首张");
			Ui.Click(Bill, "末张");
			Assert.Equal(Saved, Ui.Field(Bill, "NoteID"));
			Bill.Close();
		}

		[Fact]
		public void PayMakesAClosingAndCancelPayUndoesIt()
		{
			Ap_NoteBill Bill = NewNote();
			Ui.Click(Bill, "审核");
			Ui.Modal(() => Ui.Click(Bill, "付款"), Encash =>
			{
				// The pay form opens modally for this note, with a new closing number made of a
				// fixed prefix and yyyyMM, a closing ID and today's date.
				Assert.Equal(Ui.Field(Bill, "NoteCode"), Ui.Field(Encash, "NoteCode"));
				Assert.StartsWith("0340" + DateTime.Today.ToString("yyyyMM"), Ui.Field(Encash, "NoteCloseCode"));
				Assert.NotEqual("", Ui.Field(Encash, "NoteCloseID"));
				Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Ui.Field(Encash, "BillDate"));
				// F6 saves the closing with no message and takes the form out of edit mode.
				Assert.Empty(Ui.Modal(() => Ui.Key(Encash, Keys.F6)));
				Assert.False(Ui.Enabled(Encash, "保存"));
				Ui.Click(Encash, "退出");
			});
			// After payment the close type is 02 and only 弃付 is offered; unapproving is refused
			// while the note is paid or transferred.
			Assert.Equal("02", Ui.Field(Bill, "NoteCloseTypeCode"));
			Assert.True(Ui.Enabled(Bill, "弃付"));
			Assert.False(Ui.Enabled(Bill, "付款") || Ui.Enabled(Bill, "转出"));
			Assert.Equal(new[] { "应付票据已付款或已转出,不能弃审！" }, Ui.Modal(() => Ui.Click(Bill, "弃审")));
			// 弃付 returns the close type to 01 and clears the closing ID, so the note can be paid
			// again.
			Ui.Click(Bill, "弃付");
			Assert.Equal("01", Ui.Field(Bill, "NoteCloseTypeCode"));
			Assert.Equal("", Ui.Field(Bill, "NoteCloseID"));
			Assert.True(Ui.Enabled(Bill, "付款"));
			// With Voucher set to 0, pay refuses the note, so pay depends on that field.
			Ui.Input(Bill, "Voucher").Text = "0";
			Assert.Equal(new[] { "应付票据未生成凭证,不能做票据变动！" }, Ui.Modal(() => Ui.Click(Bill, "付款")));
			Bill.Close();
		}

		[Fact]
		public void TransferOutAndBack()
		{
			Ap_NoteBill Bill = ClosedNote("转出");
			// Transfer sets close type 03 and offers 退回, which returns the type to 01 and swaps
			// the buttons back.
			Assert.Equal("03", Ui.Field(Bill, "NoteCloseTypeCode"));
			Assert.True(Ui.Enabled(Bill, "退回"));
			Assert.False(Ui.Enabled(Bill, "付款"));
			Ui.Click(Bill, "退回");
			Assert.Equal("01", Ui.Field(Bill, "NoteCloseTypeCode"));
			Assert.True(Ui.Enabled(Bill, "转出") && !Ui.Enabled(Bill, "退回"));
			Bill.Close();
		}
	}
}
