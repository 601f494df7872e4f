/// <summary>
/// A promotion banner (droid bay): the promotion's time left.
/// </summary>
public class PromotionConfigurator : InfoConfigurator
{
}
