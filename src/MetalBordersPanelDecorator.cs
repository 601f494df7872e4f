/// <summary>
/// Decorates the upper, lower, left and right decorator arrays in that order.
/// </summary>
public class MetalBordersPanelDecorator : PanelDecorator
{
	protected override void Decorate()
	{
		DecorateArray(upperDecorators);
		DecorateArray(downDecorators);
		DecorateArray(leftDecorators);
		DecorateArray(rightDecorators);
	}
}
