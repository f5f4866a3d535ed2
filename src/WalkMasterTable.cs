/// <summary>
/// Binds the walk route row type to its fixed path for the inherited loader.
/// </summary>
public class WalkMasterTable : MasterTableBase<WalkMaster>
{
    private static readonly string FilePath = "Master/WalkMaster";

    public void Load()
    {
        Load(FilePath);
    }
}
