namespace LanvoTo
{
    // Short notices on the device (a toast on Android); each platform registers its own.
    public interface IMessage
    {
        void LongAlert(string message);
        void ShortAlert(string message);
    }
}
