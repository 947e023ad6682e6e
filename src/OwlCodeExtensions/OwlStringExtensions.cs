using System.Globalization;

namespace OwlCodeExtensions {
	/// <summary>
	/// Number conversions of table and server texts, in the invariant culture; a text that is no
	/// number (or null) gives 0.
	/// </summary>
	public static class OwlStringExtensions {
		public static int ToInt(this string value) {
			int result;
			return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
		}

		public static float ToSingle(this string value) {
			float result;
			return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0f;
		}

		public static double ToDouble(this string value) {
			double result;
			return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0d;
		}
	}
}

/// <summary>
/// ToInt for the files that call it without importing OwlCodeExtensions.
/// </summary>
public static class OwlGlobalStringExtensions {
	public static int ToInt(this string value) {
		return OwlCodeExtensions.OwlStringExtensions.ToInt(value);
	}
}
