using System.Windows.Forms;

namespace ZENLEREX.Win.UserControl
{
	/// <summary>
	/// 输入框
	/// </summary>
	public class MyInputText : TextBox
	{
	}
}
