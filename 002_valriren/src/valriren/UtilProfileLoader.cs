namespace valriren
{
    public static class UtilProfileLoader
    {
        /// <summary>
        /// The JSON profile at path (a text resource, e.g. a default base layout) as a T; default
        /// when there is no such resource.
        /// </summary>
        public static T Load<T>(string path)
        {
            AssetText asset = AssetsMgr.Load<AssetText>(path);
            if (asset == null || string.IsNullOrEmpty(asset.text))
            {
                UniLog.LogWarning("UtilProfileLoader.Load: no profile at " + path);
                return default(T);
            }
            return ZenneRex.EasyJson.EasyJson.ToObject<T>(asset.text);
        }
    }
}
