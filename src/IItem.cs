/// <summary>
/// Marks a component as an item; ItemBase implements it.
/// </summary>
public interface IItem
{
}
