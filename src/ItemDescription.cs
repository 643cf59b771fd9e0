/// <summary>
/// What the billing service tells of a product: its price in cents, as text.
/// </summary>
public class ItemDescription
{
	public string Price;

	public ItemDescription(string price)
	{
		Price = price;
	}
}
