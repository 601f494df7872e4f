/// <summary>
/// A power-up and its two gem prices: bought before a level and bought during one.
/// </summary>
public class PowerUPItem
{
	public string name;
	public int price;
	public int inGamePrice;

	public PowerUPItem(string name, int price, int inGamePrice)
	{
		this.name = name;
		this.price = price;
		this.inGamePrice = inGamePrice;
	}
}
