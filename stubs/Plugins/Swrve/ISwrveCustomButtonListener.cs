// Stand-in for the Swrve Unity SDK's SwrveUnity.Messaging.ISwrveCustomButtonListener: never called, since no in-app message is shown.
namespace SwrveUnity.Messaging
{
    public interface ISwrveCustomButtonListener
    {
        void OnAction(string customAction);
    }
}
