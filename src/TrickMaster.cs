/// <summary>
/// Read-only row for one trick: name, trigger string and default-open flag.
/// </summary>
public class TrickMaster : MasterBase
{
    public int trickId { get; private set; }
    public string name { get; private set; }
    public string trigger { get; private set; }
    public bool isDefaultOpen { get; private set; }
}
