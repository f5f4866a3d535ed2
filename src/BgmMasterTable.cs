/// <summary>
/// Binds the BGM row type to its fixed path for the inherited loader.
/// </summary>
public class BgmMasterTable : MasterTableBase<BgmMaster>
{
    private static readonly string FilePath = "Master/BgmMaster";

    public void Load()
    {
        Load(FilePath);
    }
}
