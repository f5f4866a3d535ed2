/// <summary>
/// Read-only row for one walk route: name, background sprite name and default-open flag.
/// </summary>
public class WalkMaster : MasterBase
{
    public int walkId { get; private set; }
    public string name { get; private set; }
    public string bg { get; private set; }
    public bool isDefaultOpen { get; private set; }
}
