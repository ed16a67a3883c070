namespace valriren
{
    public static class UnitConfig
    {
        /// <summary>
        /// Which of a unit's lines a guide board shows.
        /// </summary>
        public enum LineType
        {
            Voice = 0,
        }
    }
}
