namespace belnotix
{
    /// <summary>
    /// The sun light-map mapping of a weather preset. Its settings are not in the sources, so a copy
    /// has nothing to carry yet.
    /// </summary>
    [System.Serializable]
    public class SunLightTexItem
    {
        public void CopyFrom(SunLightTexItem seed)
        {
        }
    }
}
