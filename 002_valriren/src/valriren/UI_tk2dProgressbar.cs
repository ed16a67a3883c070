namespace valriren
{
    /// <summary>
    /// The tk2d progress bar under the names its battle callers use: Value is the fill from 0 to
    /// 1, slicedSpriteBar the sprite that shows it.
    /// </summary>
    public class UI_tk2dProgressbar : Tk2d_ProgressBar
    {
        public float Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public tk2dSlicedSprite slicedSpriteBar
        {
            get { return progressBar; }
        }
    }
}
