/// <summary>
/// Binds the item row type to its fixed path for the inherited loader.
/// </summary>
public class ItemMasterTable : MasterTableBase<ItemMaster>
{
    private static readonly string FilePath = "Master/ItemMaster";

    public void Load()
    {
        Load(FilePath);
    }
}
