using Android.App;
using Android.Widget;

[assembly: Xamarin.Forms.Dependency(typeof(LanvoTo.Droid.MessageAndroid))]
namespace LanvoTo.Droid
{
    public class MessageAndroid : IMessage
    {
        public void LongAlert(string message)
        {
            Toast.MakeText(Application.Context, message, ToastLength.Long).Show();
        }

        public void ShortAlert(string message)
        {
            Toast.MakeText(Application.Context, message, ToastLength.Short).Show();
        }
    }
}
