namespace VelneTra.Localization
{
	/// <summary>
	/// Enum presents all culture avaiable in application. Using enum for culture names increases code safety,
	/// prevents from incorrect settings of culture, simplifies it's use and thus decreases code size.
	/// </summary>
	public enum SupportedCulture
	{
		/// <summary>
		/// Czech culture enum. Culture code is cs-CZ.
		/// </summary>
		Czech,

		/// <summary>
		/// Slovak culture enum. Culture code is sk-SK.
		/// </summary>
		Slovak,

		/// <summary>
		/// Default culture enum - should be en-US.
		/// </summary>
		Default
	}
}
