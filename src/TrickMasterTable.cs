/// <summary>
/// Binds the trick row type to its fixed path for the inherited loader.
/// </summary>
public class TrickMasterTable : MasterTableBase<TrickMaster>
{
    private static readonly string FilePath = "Master/TrickMaster";

    public void Load()
    {
        Load(FilePath);
    }
}
