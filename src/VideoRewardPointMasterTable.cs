/// <summary>
/// Binds the video reward row type to its fixed path for the inherited loader.
/// </summary>
public class VideoRewardPointMasterTable : MasterTableBase<VideoRewardPointMaster>
{
    private static readonly string FilePath = "Master/VideoRewardPointMaster";

    public void Load()
    {
        Load(FilePath);
    }
}
