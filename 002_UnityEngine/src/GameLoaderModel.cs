// choose different platform server's info
public class GameLoaderModel
{
    /// <summary>
    /// Set by _EnterPlatform. Its config is what CheckVersion1 and the remote version info read.
    /// </summary>
    public PlatformInfo platform;
    // info, 表示平台参数和版本信息
}
