using Microsoft.Win32;

namespace SelleVel
{
    /// <summary>
    /// Per-user settings kept between uses and between runs, as values under
    /// HKEY_CURRENT_USER\Software\SelleVel (Mono keeps that hive in files in the user's profile).
    /// </summary>
    public static class Settings
    {
        #region Private Constants
        private const string SETTINGS_KEY = "Software\\SelleVel";
        #endregion

        #region GetString
        /// <summary>
        /// Reads a value as text. False when the key or the value is absent, and value is then
        /// left as it was.
        /// </summary>
        public static bool GetString(string key, ref string value)
        {
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(SETTINGS_KEY))
            {
                object o = (rk == null) ? null : rk.GetValue(key);
                if (o == null)
                {
                    return false;
                }
                value = o.ToString();
                return true;
            }
        }
        #endregion

        #region SetString
        public static void SetString(string key, string value)
        {
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(SETTINGS_KEY))
            {
                rk.SetValue(key, value, RegistryValueKind.String);
            }
        }
        #endregion

        #region SetInt
        public static void SetInt(string key, int value)
        {
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(SETTINGS_KEY))
            {
                rk.SetValue(key, value, RegistryValueKind.DWord);
            }
        }
        #endregion
    }
}
