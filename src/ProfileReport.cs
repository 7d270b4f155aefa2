/// <summary>
/// Profiling hooks whose four methods all have empty bodies, so calling Report or Reset does
/// nothing; the enums name the profiled stages and the begin and end markers.
/// </summary>
public static class ProfileReport
{
    public enum ProfileType
    {
        ApplicationManagerAwake,
        PreDownload,
        Decompress,
        DownloadChapter,
        ExtractAssetFromBundle,
        TargetToInstatiate,
        Total
    }

    public enum ProfileFlag
    {
        Begin,
        End,
        Total
    }

    public static void Reset()
    {
    }

    public static void Report(ProfileType type, ProfileFlag flag, string id)
    {
    }

    static void Flush()
    {
    }

    static void Init()
    {
    }
}
