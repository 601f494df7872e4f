/*
 * Declares a window view configurator that adds no members to its base class.
 */
using ObnoNex.UI;
using ObnoNex.UI.Windows;

public class BundlePromotionPopupViewConfigurator : WindowViewConfigurator
{
}
