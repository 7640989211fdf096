// Stand-in for Xamarin.CommunityToolkit's popups: a Popup shown over the current page by
// ShowPopupAsync, whose task ends with the result the popup is dismissed with (null for a tap
// outside it, where IsLightDismissEnabled allows one). The platform learns of it through the
// messages it sends when it opens and closes.
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class Popup : ContentView
    {
        internal const string OpenedSignalName = "Xamarin.CommunityToolkit.PopupOpened";
        internal const string ClosedSignalName = "Xamarin.CommunityToolkit.PopupClosed";

        readonly TaskCompletionSource<object> result = new TaskCompletionSource<object>();

        [TypeConverter(typeof(SizeTypeConverter))]
        public Size Size { get; set; }

        public bool IsLightDismissEnabled { get; set; } = true;

        internal Task<object> Result => result.Task;

        public void Dismiss(object result)
        {
            if (this.result.TrySetResult(result))
                MessagingCenter.Send<VisualElement>(this, ClosedSignalName);
        }

        internal void LightDismiss()
        {
            if (IsLightDismissEnabled)
                Dismiss(null);
        }
    }

    // "width, height"
    public class SizeTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            double[] parts = value.Split(',').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
            return new Size(parts[0], parts[1]);
        }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    using Xamarin.CommunityToolkit.UI.Views;

    public static class NavigationExtensions
    {
        public static Task<object> ShowPopupAsync(this INavigation navigation, Popup popup)
        {
            popup.Parent = navigation.NavigationStack.LastOrDefault() ?? Application.Current.MainPage;
            MessagingCenter.Send<VisualElement, Action>(popup, Popup.OpenedSignalName, popup.LightDismiss);
            return popup.Result;
        }
    }
}
