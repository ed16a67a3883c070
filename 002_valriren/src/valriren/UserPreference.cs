namespace valriren
{
    /// <summary>
    /// The player's settings (sound, music, language), which SiegePrefs keeps.
    /// </summary>
    public class UserPreference
    {
        /// <summary>
        /// Applies the saved settings to the game.
        /// </summary>
        public void Init()
        {
            SiegePrefs.InitGameSettings();
        }
    }
}
