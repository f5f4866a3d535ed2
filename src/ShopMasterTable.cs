/// <summary>
/// Binds the shop row type to its fixed path for the inherited loader.
/// </summary>
public class ShopMasterTable : MasterTableBase<ShopMaster>
{
    private static readonly string FilePath = "Master/ShopMaster";

    public void Load()
    {
        Load(FilePath);
    }
}
