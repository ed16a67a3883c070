using UnityEngine;

namespace valriren
{
    /// <summary>
    /// The eight team colours that PlayerSetting hands out by index (the player 0, the AI 5,
    /// neutral 2, unknown 7), as colours, as sprite tints and as a palette texture for shaders.
    /// </summary>
    public static class UtilPlayer
    {
        private static readonly Color[] s_TeamColors =
        {
            new Color(0.20f, 0.50f, 1.00f),   // 0 blue
            new Color(0.25f, 0.80f, 0.25f),   // 1 green
            new Color(0.65f, 0.65f, 0.65f),   // 2 grey
            new Color(1.00f, 0.60f, 0.10f),   // 3 orange
            new Color(0.65f, 0.30f, 0.90f),   // 4 purple
            new Color(0.95f, 0.20f, 0.20f),   // 5 red
            new Color(0.10f, 0.85f, 0.85f),   // 6 cyan
            new Color(1.00f, 1.00f, 1.00f),   // 7 white
        };

        private static Texture2D s_TeamTex;

        /// <summary>
        /// The colour of the index; indexes past the eighth wrap around.
        /// </summary>
        public static Color GetTeamColor(int index)
        {
            return s_TeamColors[((index % s_TeamColors.Length) + s_TeamColors.Length) % s_TeamColors.Length];
        }

        /// <summary>
        /// Tints the sprite with the team colour.
        /// </summary>
        public static void SetTeamColor(tk2dBaseSprite sprite, int index)
        {
            sprite.color = GetTeamColor(index);
        }

        /// <summary>
        /// The palette as an 8 x 1 texture, pixel i holding colour i; made once.
        /// </summary>
        public static Texture2D getTeamTex()
        {
            if (s_TeamTex == null)
            {
                s_TeamTex = new Texture2D(s_TeamColors.Length, 1);
                s_TeamTex.filterMode = FilterMode.Point;
                for (int i = 0; i < s_TeamColors.Length; ++i)
                {
                    s_TeamTex.SetPixel(i, 0, s_TeamColors[i]);
                }
                s_TeamTex.Apply();
            }
            return s_TeamTex;
        }
    }
}
