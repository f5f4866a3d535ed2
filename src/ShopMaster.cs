/// <summary>
/// Read-only row for one shop entry: category, name, type with target id, and price.
/// </summary>
public class ShopMaster : MasterBase
{
    public int shopId { get; private set; }
    public string categoryTitle { get; private set; }
    public string name { get; private set; }
    public string type { get; private set; }
    public int typeId { get; private set; }
    public int price { get; private set; }
}
