/*
 * Writes text into the first control of the given name found anywhere inside the title bar; a
 * missing name is ignored.
 */
using System.Windows.Forms;

namespace ZENLEREX.Win.Common
{
	/// <summary>
	/// 界面处理
	/// </summary>
	public class CommonProcess
	{
		//把文字写入标题栏中指定名称的部分
		public void BrowseRowData(Control TitleBar, string PartName, string Text)
		{
			Control[] Part = TitleBar.Controls.Find(PartName, true);
			if (Part.Length > 0)
				Part[0].Text = Text;
		}
	}
}
