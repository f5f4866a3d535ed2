/// <summary>
/// Read-only row for one video reward outcome: points, draw weight, sound and forced-first flag.
/// </summary>
public class VideoRewardPointMaster : MasterBase
{
    public int pt { get; private set; }
    public int weight { get; private set; }
    public string se { get; private set; }
    public bool isForceFirst { get; private set; }
}
