/*
 * Formats whole amounts with spaces between digit groups and no decimals, with an optional plus
 * sign for positive values.
 */
using System.Globalization;

public static class FxMoneyFormatter
{
	static NumberFormatInfo nfi;

	static FxMoneyFormatter()
	{
		nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
		nfi.NumberDecimalDigits = 0;
		nfi.NumberGroupSeparator = " ";
	}

	public static string FormatMoney(int val, bool showPlusSign = false)
	{
		// With this format, 1234567 becomes "1 234 567", and with showPlusSign 1500 becomes "+1
		// 500"; zero and negatives get no plus.
		string text = val.ToString("N", nfi);
		if (showPlusSign && val > 0)
		{
			text = "+" + text;
		}
		return text;
	}
}
