/*
 * Checks the note closing list: querying through its condition dialog, refreshing with the last
 * condition, and opening the pay or transfer form of the current row. NoteBillTests.ClosedNote
 * makes the closings first, so the list has rows of close types 02 and 03.
 */
using System;
using System.Windows.Forms;
using Xunit;
using ZENLEREX.Win.UserControl;

namespace ZENLEREX.Client.Ap.Tests
{
	public class NoteChListTests
	{
		/// <summary>
		/// The list grid is a GridQuery found by name; its indexer takes a row number and a column
		/// name.
		/// </summary>
		private static GridQuery Grid(Form List)
		{
			return (GridQuery)Ui.Input(List, "gridQuery1");
		}

		[Fact]
		public void QueryListsTheClosingsThatMatchTheCondition()
		{
			Ap_NoteBill Bill = NoteBillTests.ClosedNote("付款");
			string NoteCode = Ui.Field(Bill, "NoteCode");
			Bill.Close();
			Ap_NoteChList List = Ui.Open<Ap_NoteChList>("应付票据变动列表(&L)");
			// Cancelling the condition dialog leaves the grid with one row.
			Ui.Modal(() => Ui.Click(List, "查询"), Ui.Answer(DialogResult.Cancel));
			Assert.Equal(1, Grid(List).Rows.Count);
			Ui.Modal(() => Ui.Click(List, "查询"), Qc =>
			{
				Ui.Input(Qc, "BeginDate").Text = "2026/1/1";
				// A date not in yyyy-MM-dd form is refused and the dialog stays open;
				// DefaultButton then resets the begin date to today.
				Assert.Equal(new[] { "起始日期的格式应为yyyy-MM-dd！" }, Ui.Modal(() => Ui.Press(Qc, "OkButton")));
				Assert.True(Qc.Visible);
				Ui.Press(Qc, "DefaultButton");
				Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Ui.Field(Qc, "BeginDate"));
				Ui.Input(Qc, "NoteCode").Text = NoteCode;
				Ui.Press(Qc, "OkButton");
			});
			// Filtering by the note number lists its closing in row 1 and writes the condition
			// into the QueryCondition text.
			Assert.Equal(2, Grid(List).Rows.Count);
			Assert.Equal("02", Grid(List)[1, "NoteCloseTypeCode"]);
			Assert.Equal("S001", Grid(List)[1, "SupplierCode"]);
			Assert.Contains("票据编号=" + NoteCode, Ui.Input(List, "QueryCondition").Text);
			Ui.Click(List, "退出");
			Assert.True(List.IsDisposed);
		}

		[Fact]
		public void RefreshRunsTheSameConditionAgain()
		{
			Ap_NoteChList List = Ui.Open<Ap_NoteChList>("应付票据变动列表(&L)");
			Assert.Empty(Ui.Modal(() => Ui.Click(List, "刷新")));
			Assert.Equal(1, Grid(List).Rows.Count);
			// Ctrl+F opens the same condition dialog as 查询.
			Ui.Modal(() => Ui.CtrlKey(List, "f"), Qc =>
			{
				Ui.Input(Qc, "NoteCloseTypeCode").Text = "02";
				Ui.Press(Qc, "OkButton");
			});
			int Before = Grid(List).Rows.Count;
			NoteBillTests.ClosedNote("付款").Close();
			Ui.Click(List, "刷新");
			// Refresh reruns the stored condition, so one more paid note adds exactly one row.
			Assert.Equal(Before + 1, Grid(List).Rows.Count);
			List.Close();
		}

		[Fact]
		public void BrowseOpensThePaymentOrTransferOfTheCurrentRow()
		{
			NoteBillTests.ClosedNote("付款").Close();
			NoteBillTests.ClosedNote("转出").Close();
			Ap_NoteChList List = Ui.Open<Ap_NoteChList>("应付票据变动列表(&L)");
			int Forms = Application.OpenForms.Count;
			// Before any query, 浏览 opens no form.
			Ui.Click(List, "浏览");
			Assert.Equal(Forms, Application.OpenForms.Count);
			Ui.Modal(() => Ui.Click(List, "查询"), Qc => Ui.Press(Qc, "OkButton"));
			foreach (string CloseType in new[] { "02", "03" })
			{
				DataGridView Rows = Grid(List);
				int Row = 0;
				// Indexer row Row + 1 is paired with Rows index Row, so the indexer's row numbers
				// are one higher than the Rows index.
				while (Grid(List)[Row + 1, "NoteCloseTypeCode"].ToString() != CloseType)
					Row++;
				Rows.CurrentCell = Rows[Rows.Columns["NoteCloseCode"].Index, Row];
				Ui.Click(List, "浏览");
				Form Browse = Application.OpenForms[Application.OpenForms.Count - 1];
				// 浏览 opens the pay form for close type 02 and the transfer form for 03, showing
				// that row's note code and date with save disabled.
				Assert.IsType(CloseType == "02" ? typeof(Ap_NoteBillEncash) : typeof(Ap_NoteBillTurnOut), Browse);
				Assert.Equal(Grid(List)[Row + 1, "NoteCode"], Ui.Field(Browse, "NoteCode"));
				Assert.Equal(Grid(List)[Row + 1, "BillDate"], Ui.Field(Browse, "BillDate"));
				Assert.False(Ui.Enabled(Browse, "保存"));
				Browse.Close();
			}
			List.Close();
		}
	}
}
