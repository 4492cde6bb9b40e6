namespace SydeVo
{
    /// <summary>
    /// Language of the screens (setting Language). The texts written in the code are Korean
    /// unless English is chosen.
    /// </summary>
    public enum LANGUAGE
    {
        Korean,
        English
    }
}
