namespace VelneTra.Localization
{
	using System.Globalization;
	using System.Threading;

	/// <summary>
	/// Manager class provides a support for work with project culture.
	/// </summary>
	public sealed class AppLocalizationManager
	{
		#region Constants

		/// <summary>
		/// Constant represents a value when resource manager is called but no value was written to key.
		/// </summary>
		public const string KEY_NOT_FOUND = "N/A";

		/// <summary>
		/// Constant represents localization code for Czech language.
		/// </summary>
		public const string LANGUAGE_CZ_CODE = "cs-CZ";

		/// <summary>
		/// Constant represents localization code for Slovak language.
		/// </summary>
		public const string LANGUAGE_SK_CODE = "sk-SK";

		/// <summary>
		/// Constant represents localization code for Default language.
		/// </summary>
		public const string LANGUAGE_DEFAULT_CODE = "en-US";

		#endregion Constants

		#region Methods

		/// <summary>
		/// Method provides a value from resource manager according to key.
		/// </summary>
		/// <param name="key">Key of localized value in resx file.</param>
		/// <returns>Returns localized value.</returns>
		public static string GetString(string key)
		{
			// Precondition: key must not be null, since Length is read before any check. An empty
			// key returns an empty string without touching the resource manager.
			if (key.Length == 0)
			{
				return string.Empty;
			}
			string value = Localizations.ResourceManager.GetString(key);

			// A key with no resource entry comes back wrapped as ???key??? rather than null, so
			// missing translations show up on screen; KEY_NOT_FOUND is not used here. For example,
			// key "Save" with no entry gives "???Save???".
			return value ?? "???" + key + "???";
		}

		/// <summary>
		/// Method provides a current ui culture into resource manager.
		/// </summary>
		/// <returns>Value of Culture in CurrentUICulture.</returns>
		public static string GetCurrentCulture()
		{
			CultureInfo actualCulture = Thread.CurrentThread.CurrentUICulture;

			return actualCulture.Name;
		}

		/// <summary>
		/// Method provides a current ui culture into resource manager.
		/// </summary>
		/// <returns>Two letter ISO language name of CurrentUICulture.</returns>
		public static string GetShortCurrentCulture()
		{
			CultureInfo actualCulture = Thread.CurrentThread.CurrentUICulture;

			// For example, under sk-SK this returns "sk", while GetCurrentCulture returns "sk-SK".
			return actualCulture.TwoLetterISOLanguageName;
		}

		/// <summary>
		/// Method changes actual culture setting on culture code inputed as param.
		/// </summary>
		/// <param name="targetCulture">Desired culture.</param>
		public static void SetCurrentUICulture(string targetCulture)
		{
			SupportedCulture supportedCulture = TranslateToSupportedCulture(targetCulture);
			// Any unsupported or empty code still changes the thread culture, to en-US, instead of
			// leaving it as it was.
			SetCurrentUICulture(supportedCulture);
		}

		/// <summary>
		/// Method changes actual culture setting on enum value inputed as param.
		/// </summary>
		/// <param name="targetCulture">Desired culture.</param>
		public static void SetCurrentUICulture(SupportedCulture targetCulture)
		{
			// Get equivalent string for given enum. This string is used by CultureInfo to determin application culture.
			string targetCultureString = TranslateFromSupportedCulture(targetCulture);

			// Culture info might be fetched from current thread but it is only possible to set culture via creating instance.
			Thread.CurrentThread.CurrentCulture = new CultureInfo(targetCultureString);
			// Both cultures are set so that number and date formatting follow the same language as
			// the resource lookups. Only the calling thread changes; other threads keep their own
			// culture.
			Thread.CurrentThread.CurrentUICulture = new CultureInfo(targetCultureString);
		}

		/// <summary>
		/// Method translates string culture value into enum value.
		/// </summary>
		/// <param name="targetCulture">String culture description.</param>
		/// <returns>Enum culture type</returns>
		private static SupportedCulture TranslateToSupportedCulture(string targetCulture)
		{
			if (string.IsNullOrEmpty(targetCulture))
			{
				return SupportedCulture.Default;
			}

			// Matching is exact and case-sensitive, so "cs-cz" or a bare "cs" falls to Default
			// rather than Czech.
			switch (targetCulture)
			{
				case LANGUAGE_CZ_CODE:
					return SupportedCulture.Czech;

				case LANGUAGE_SK_CODE:
					return SupportedCulture.Slovak;

				default:
					return SupportedCulture.Default;
			}
		}

		/// <summary>
		/// Method translates enum value into string value.
		/// </summary>
		/// <param name="targetCulture">Enum culture type.</param>
		/// <returns>String capture representing culture.</returns>
		private static string TranslateFromSupportedCulture(SupportedCulture targetCulture)
		{
			// Using switch construction for possibility to produce multiple possible values for singel culture simply.
			// Or just for better format.
			switch (targetCulture)
			{
				case SupportedCulture.Czech:
					return LANGUAGE_CZ_CODE;

				case SupportedCulture.Slovak:
					return LANGUAGE_SK_CODE;

				// Default and any undeclared enum value both map to en-US.
				default:
					return LANGUAGE_DEFAULT_CODE;
			}
		}

		/// <summary>
		/// Method checks if string culture can be transformed into enum and thus if this culture is supported by application.
		/// </summary>
		/// <param name="targetCulture">String culture definine used application culture.</param>
		/// <returns>True if it is supported otherwise false.</returns>
		public static bool IsSupported(string targetCulture)
		{
			if (string.IsNullOrEmpty(targetCulture))
			{
				return false;
			}

			// Unlike TranslateToSupportedCulture, this accepts en-US explicitly and reports every
			// other code as unsupported, although setting such a code still falls back to en-US.
			if (targetCulture == LANGUAGE_DEFAULT_CODE
				|| targetCulture == LANGUAGE_CZ_CODE
				|| targetCulture == LANGUAGE_SK_CODE)
			{
					return true;
			}

			return false;
		}

		#endregion Methods
	}
}
