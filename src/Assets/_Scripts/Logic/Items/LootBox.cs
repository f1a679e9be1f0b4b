// A box that opens like a CraftBox ("Open {0}?", then its rewards); only the save games' surrogate list names it apart.
public class LootBox : CraftBox
{
}
