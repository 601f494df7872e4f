using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

/// <summary>
/// A promotion banner (droid bay): the promotion's time left, and a tap opens the store.
/// </summary>
public class PromotionConfigurator : InfoConfigurator
{
    public void OpenStore()
    {
        Singleton<InputManager>.Instance.AddLockContext(InputManagerLockContext.CheckingInternet);
        Singleton<DordaTo>.Instance.paymentsManager.ShowMainStorePopUp();
    }
}
