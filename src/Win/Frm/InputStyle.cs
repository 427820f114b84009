/*
 * Builds and reads form fields from InputStyles.xml in the program folder. Each field element
 * becomes a labelled text box, or a combo box filled from a code table, and its Tag holds the
 * element. That Tag is how Inputs finds the fields later and how every attribute check reads the
 * style. Check and Validity test single fields and whole forms. CreateCondition turns filled
 * fields into a Name/Value/Operator table for server queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using ZENLEREX.Win.Common;
using ZENLEREX.Win.UserControl;

namespace ZENLEREX.Win.Frm
{
	/// <summary>
	/// 输入样式：InputStyles.xml 中每个 Style 列出窗体的字段。字段属性：Name、Caption、Type（text、number、
	/// date、combo），以及 Required、ReadOnly、Visible、Default、Lookup（代码表），查询字段的 Column、Operator
	/// </summary>
	internal class InputStyle
	{
		private static XmlDocument Document;

		public static XmlNodeList Fields(string StyleCode)
		{
			// Loaded on first use and kept for every form, so changes to the file are seen only
			// after a restart.
			if (Document == null)
			{
				Document = new XmlDocument();
				Document.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InputStyles.xml"));
			}
			// An unknown style code selects no nodes, so no fields are built.
			return Document.SelectNodes("/InputStyles/Style[@Code='" + StyleCode + "']/Field");
		}

		//按样式在 Parent 上建立标签和输入控件（控件名为字段名，Tag 为字段），自 Top 起按窗体宽度每行排几个；返回其下沿
		public static int CreateControls(Control Parent, string StyleCode, int Top)
		{
			// Fields per row come from the client width, with at least one. For example 592 / 220
			// = 2, so the fifth visible field goes to column 0 of row 2, at y = Top + 56.
			int Index = 0, PerRow = Math.Max(1, Parent.ClientSize.Width / 220);
			foreach (XmlElement Field in Fields(StyleCode))
			{
				Control Input = new MyInputText();
				DataSet CodeDs;
				// The text box made above is replaced for combo fields. The combo takes its value
				// from the first column of the code table and its display from the second, and
				// stays empty if the query fails.
				if (Field.GetAttribute("Type") == "combo")
				{
					InputComboBox Combo = new InputComboBox();
					if (CommonFunction.ServerOperation("Sys_CodeQuery", CommonFunction.ConditionTable("Table", Field.GetAttribute("Lookup")), out CodeDs))
					{
						Combo.DataSource = CodeDs.Tables[0];
						Combo.ValueMember = CodeDs.Tables[0].Columns[0].ColumnName;
						Combo.DisplayMember = CodeDs.Tables[0].Columns[1].ColumnName;
					}
					Input = Combo;
				}
				Input.Name = Field.GetAttribute("Name");
				Input.Tag = Field;
				// Hidden fields still get a control and a Tag, so they take part in values and
				// checks, but they get no label and no layout slot.
				Input.Visible = Field.GetAttribute("Visible") != "false";
				if (Input.Visible)
				{
					Label Caption = new Label();
					Caption.Text = Field.GetAttribute("Caption");
					Caption.SetBounds(10 + Index % PerRow * 220, Top + Index / PerRow * 28, 80, 20);
					Input.SetBounds(90 + Index % PerRow * 220, Top + Index / PerRow * 28, 130, 20);
					Parent.Controls.Add(Caption);
					Index++;
				}
				Parent.Controls.Add(Input);
			}
			// Rounds the row count up: 3 visible fields at 2 per row make 2 rows, giving Top + 56.
			// With no visible fields, Top itself is returned.
			return Top + (Index + PerRow - 1) / PerRow * 28;
		}

		//Parent 上按样式建立的输入控件
		public static List<Control> Inputs(Control Parent)
		{
			List<Control> Inputs = new List<Control>();
			// Only direct children are scanned, so fields must sit straight on Parent.
			foreach (Control Input in Parent.Controls)
				if (Input.Tag is XmlElement)
					Inputs.Add(Input);
			return Inputs;
		}

		public static string Attribute(Control Input, string Name)
		{
			// GetAttribute gives an empty string for a missing attribute, and the callers treat
			// that as unset.
			return ((XmlElement)Input.Tag).GetAttribute(Name);
		}

		//输入的值：下拉框为所选代码
		public static string Value(Control Input)
		{
			InputComboBox Combo = Input as InputComboBox;
			// A combo box with no selection gives an empty string.
			return Combo == null ? Input.Text : Convert.ToString(Combo.SelectedValue);
		}

		public static void SetValue(Control Input, string Value)
		{
			if (Input is InputComboBox)
				((InputComboBox)Input).SelectedValue = Value;
			else
				Input.Text = Value;
		}

		//默认值：日期为今天，下拉框为第一项，其它为样式的 Default
		public static void SetDefault(Control Input)
		{
			if (Input is InputComboBox)
				((InputComboBox)Input).SelectedIndex = ((InputComboBox)Input).Items.Count > 0 ? 0 : -1;
			else if (Attribute(Input, "Type") == "date")
				Input.Text = StaticVariable.NewDateTime.ToString("yyyy-MM-dd");
			else
				Input.Text = Attribute(Input, "Default");
		}

		//检查一个输入（Required 为真时含必输项）；有误时返回提示，否则返回 null
		public static string Check(Control Input, bool Required)
		{
			string Text = Value(Input).Trim();
			decimal Number;
			DateTime Date;
			// Blank input passes unless the caller asks for required checks and the style also
			// marks the field Required="true".
			if (Text == "")
				return Required && Attribute(Input, "Required") == "true" ? Attribute(Input, "Caption") + "不能为空！" : null;
			// Numbers are parsed in the current culture, while dates must match yyyy-MM-dd
			// exactly, so a single-digit month is rejected.
			if (Attribute(Input, "Type") == "number" && !decimal.TryParse(Text, out Number))
				return Attribute(Input, "Caption") + "必须是数字！";
			if (Attribute(Input, "Type") == "date" && !DateTime.TryParseExact(Text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out Date))
				return Attribute(Input, "Caption") + "的格式应为yyyy-MM-dd！";
			return null;
		}

		//检查 Parent 上的全部输入，有误时提示并返回 false
		public static bool Validity(Control Parent)
		{
			// Stops at the first bad field in style order, so only one message is shown.
			foreach (Control Input in Inputs(Parent))
			{
				string Message = Check(Input, true);
				if (Message != null)
				{
					MessageWindow.Show(Message, StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return false;
				}
			}
			return true;
		}

		//由非空的输入生成查询条件（Name 为字段的 Column，缺省为字段名；Value；Operator，缺省为 =）和条件说明
		public static bool CreateCondition(Control Parent, out DataTable Condition, out string Title)
		{
			Condition = null;
			Title = "";
			// Required fields are enforced here, so an empty required condition blocks the query.
			if (!Validity(Parent))
				return false;
			Condition = CommonFunction.ConditionTable();
			Condition.Columns.Add("Operator");
			foreach (Control Input in Inputs(Parent))
			{
				string Text = Value(Input).Trim();
				if (Text == "")
					continue;
				// For example, a field captioned From with Column Code, Operator >= and text A1
				// adds the row (Code, A1, >=) and the title part "From>=A1".
				string Column = Attribute(Input, "Column") == "" ? Input.Name : Attribute(Input, "Column");
				string Operator = Attribute(Input, "Operator") == "" ? "=" : Attribute(Input, "Operator");
				Condition.Rows.Add(Column, Text, Operator);
				Title += Attribute(Input, "Caption") + Operator + Text + " ";
			}
			// Drops the trailing space. If no field is filled, the result is an empty condition
			// table and an empty title, which still counts as success.
			Title = Title.Trim();
			return true;
		}
	}
}
