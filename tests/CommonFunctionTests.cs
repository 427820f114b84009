/*
 * Checks CommonFunction's right check and its money rounding, running as the admin user that the
 * static constructor of Ui sets up.
 */
using System.Collections.Generic;
using Xunit;
using ZENLEREX.Win.Common;

namespace ZENLEREX.Client.Ap.Tests
{
	public class CommonFunctionTests
	{
		[Fact]
		public void SecurityPassesAUserWithTheRightAndRefusesOneWithout()
		{
			List<string> Messages = Ui.Modal(() => Assert.True(CommonFunction.Security("Ap_Note_Check")));
			Assert.Empty(Messages);
			// The user code is shared static state, so finally restores admin for the tests that
			// run after this one.
			StaticVariable.OperationUserCode = "nobody";
			try
			{
				Messages = Ui.Modal(() => Assert.False(CommonFunction.Security("Ap_Note_Check")));
			}
			finally
			{
				StaticVariable.OperationUserCode = "admin";
			}
			Assert.Equal(new[] { "当前操作员没有此操作的权限！" }, Messages);
		}

		[Fact]
		public void MoneyDeciRoundsHalfAwayFromZeroToTwoDecimals()
		{
			Assert.Equal("7100.00", CommonFunction.MoneyDeci(1000m * 7.1m).ToString());
			// 0.125 becomes 0.13 and -0.125 becomes -0.13, so midpoints round away from zero;
			// 7100.0 also gains a second decimal place.
			Assert.Equal("0.13", CommonFunction.MoneyDeci(0.125m).ToString());
			Assert.Equal("-0.13", CommonFunction.MoneyDeci(-0.125m).ToString());
		}
	}
}
