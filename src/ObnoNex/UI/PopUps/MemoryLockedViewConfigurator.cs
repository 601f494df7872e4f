/*
 * Adds no members; its constructor only calls the base one.
 */
namespace ObnoNex.UI.PopUps
{
	public class MemoryLockedViewConfigurator : WindowViewConfigurator
	{
		public MemoryLockedViewConfigurator() : base()
		{}
	}
} 
