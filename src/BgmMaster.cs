/// <summary>
/// Read-only row for one BGM entry, with id, display name, file name and default-open flag.
/// </summary>
public class BgmMaster : MasterBase
{
    public int bgmId { get; private set; }
    public string name { get; private set; }
    public string fileName { get; private set; }
    public bool isDefaultOpen { get; private set; }
}
