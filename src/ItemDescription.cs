/// <summary>
/// What the billing service tells of a product: its price in cents, as text.
/// </summary>
public class ItemDescription
{
	public string ProductId;

	public string Price;

	public ItemDescription(string productId, string price)
	{
		ProductId = productId;
		Price = price;
	}
}
