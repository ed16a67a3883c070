namespace valriren
{
    /// <summary>
    /// Owner of the guide boards' layouts. GuideBoard.Load takes one layout (an "organ") from
    /// it; the boards read nothing from it at present, so the layout carries no data.
    /// </summary>
    public class GuideBoardManager
    {
        public class OrganConfig
        {
        }
    }
}
