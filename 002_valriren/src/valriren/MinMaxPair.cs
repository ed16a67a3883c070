namespace valriren
{
    /// <summary>
    /// A range given by its two ends, as set in the inspector.
    /// </summary>
    [System.Serializable]
    public struct MinMaxPairInt
    {
        public int Min;
        public int Max;
    }

    [System.Serializable]
    public struct MinMaxPairFloat
    {
        public float Min;
        public float Max;
    }

    /// <summary>
    /// Two whole numbers, such as an old and a new value.
    /// </summary>
    public struct Vector2i
    {
        public int x;
        public int y;
    }
}
