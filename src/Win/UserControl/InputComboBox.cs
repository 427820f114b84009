/*
 * Combo box limited to its list, so users cannot type free text.
 */
using System.Windows.Forms;

namespace ZENLEREX.Win.UserControl
{
	/// <summary>
	/// 下拉输入框：从代码表中选择，SelectedValue 为代码
	/// </summary>
	public class InputComboBox : ComboBox
	{
		public InputComboBox()
		{
			this.DropDownStyle = ComboBoxStyle.DropDownList;
		}
	}
}
