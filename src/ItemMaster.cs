/// <summary>
/// Read-only row for one item: rarity, display text, the walk route it belongs to and its draw
/// weight.
/// </summary>
public class ItemMaster : MasterBase
{
    public int itemId { get; private set; }
    public int rarity { get; private set; }
    public string name { get; private set; }
    public string description { get; private set; }
    public int walkId { get; private set; }
    public int weight { get; private set; }
}
