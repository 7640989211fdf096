// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init and
// FormsAppCompatActivity.LoadApplication, as a headless Forms platform on the stand-in's main
// thread. Nothing is drawn; pages appear and disappear, alerts wait for an answer and focus moves
// the way the Android renderers make them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Android.Content.Context activity, Bundle bundle)
        {
            Device.PlatformServices = new PlatformServices();
            Device.Info = new HandsetInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Ticker.SetDefault(new MainThreadTicker());
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }

        sealed class PlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();

            public bool IsInvokeRequired => !Host.Active.IsMainThread;
            public string RuntimePlatform => Device.Android;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => Host.Active.Post(_ => action(), null);

            public Ticker CreateTicker() => new MainThreadTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using var md5 = MD5.Create();
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            // Android's text sizes in scaled pixels.
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Caption: return 12;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri);

            public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

            public void OpenUriAction(Uri uri) => Android.App.Application.Context.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(uri.ToString())));

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => BeginInvokeOnMainThread(() =>
                {
                    if (!callback())
                        timer.Dispose();
                }), null, interval, interval);
            }

            public void QuitApplication() => Host.Active.Foreground?.Finish();

            // Nothing is drawn, so a native view takes no room.
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
        }

        sealed class HandsetInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        // Animation frames, about 60 a second, run on the main thread.
        sealed class MainThreadTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() => timer = new Timer(_ => Host.Active.Post(__ => SendSignals(), null), null, 0, 16);

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        // The app's private files (Forms keeps its image cache there).
        sealed class AppStorage : IIsolatedStorageFile
        {
            static readonly string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "android-stand-in", "files");

            static string Full(string path) => Path.Combine(root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        sealed class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application) => Platform.Current = new Platform(application);

        // The back key goes to the top page first, as on a handset; unhandled, the activity ends.
        public override void OnBackPressed()
        {
            if (!Platform.Current.BackPressed())
                base.OnBackPressed();
        }
    }

    // Shows the application's pages as the Android renderers do, without drawing them.
    internal sealed class Platform
    {
        // Sent by a popup (Xamarin.CommunityToolkit) when it opens, with its light-dismiss action,
        // and when it closes.
        const string PopupOpenedSignalName = "Xamarin.CommunityToolkit.PopupOpened";
        const string PopupClosedSignalName = "Xamarin.CommunityToolkit.PopupClosed";

        readonly Application application;
        readonly List<AlertArguments> alerts = new List<AlertArguments>();
        Action lightDismiss;

        internal Platform(Application application)
        {
            this.application = application;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => alerts.Add(alert));
            MessagingCenter.Subscribe<VisualElement, Action>(this, PopupOpenedSignalName, (popup, dismiss) =>
            {
                Popup = popup;
                lightDismiss = dismiss;
                Render(popup, true);
            });
            MessagingCenter.Subscribe<VisualElement>(this, PopupClosedSignalName, popup =>
            {
                // Android lets only the main thread take a view off the screen.
                if (!Host.Active.IsMainThread)
                    throw new InvalidOperationException("Only the original thread that created a view hierarchy can touch its views.");
                Render(popup, false);
                if (Popup == popup)
                    Popup = null;
            });
            application.PropertyChanging += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    application.MainPage?.SendDisappearing();
            };
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Show(application.MainPage);
            };
            application.ModalPushing += (sender, e) => Top.SendDisappearing();
            application.ModalPushed += (sender, e) => Show(e.Modal);
            application.ModalPopped += (sender, e) =>
            {
                e.Modal.SendDisappearing();
                Top.SendAppearing();
            };
            Show(application.MainPage);
        }

        static Platform current;

        internal static Platform Current
        {
            get => current;
            set
            {
                if (current != null)
                {
                    MessagingCenter.Unsubscribe<Page, AlertArguments>(current, Page.AlertSignalName);
                    MessagingCenter.Unsubscribe<VisualElement, Action>(current, PopupOpenedSignalName);
                    MessagingCenter.Unsubscribe<VisualElement>(current, PopupClosedSignalName);
                }
                current = value;
            }
        }

        Page Top => application.NavigationProxy.ModalStack.LastOrDefault() ?? application.MainPage;

        // The page on screen: the top modal page or the main page, down to a NavigationPage's current page.
        public Page Page
        {
            get
            {
                Page page = Top;
                while (page is IPageContainer<Page> container && container.CurrentPage != null)
                    page = container.CurrentPage;
                return page;
            }
        }

        public VisualElement Popup { get; private set; }
        public AlertArguments Alert => alerts.FirstOrDefault(a => !a.Result.Task.IsCompleted);
        public VisualElement Focused { get; private set; }

        public void LightDismiss() => lightDismiss?.Invoke();

        // A touch on the page: as Forms 5's root view does, a touch on another element first takes
        // the focus from the focused field.
        internal void Touch(VisualElement element)
        {
            if (Focused != null && Focused != element)
                Focused.Unfocus();
        }

        void Show(Page page)
        {
            if (page is NavigationPage navigation)
            {
                navigation.Pushed += (sender, e) =>
                {
                    var stack = navigation.Navigation.NavigationStack;
                    stack[stack.Count - 2].SendDisappearing();
                    Appear(e.Page);
                };
                navigation.Popped += (sender, e) =>
                {
                    e.Page.SendDisappearing();
                    Appear(navigation.CurrentPage);
                };
            }
            Appear(page);
        }

        void Appear(Page page)
        {
            Focused = null;
            for (Page shown = page; shown != null; shown = (shown as IPageContainer<Page>)?.CurrentPage)
                Render(shown, true);
            page.SendAppearing();
        }

        // A renderer for each element of the tree: it takes focus requests, and the elements know
        // they are on screen.
        void Render(Element root, bool on)
        {
            if (root is VisualElement element)
            {
                element.IsPlatformEnabled = on;
                element.FocusChangeRequested -= OnFocusChangeRequested;
                if (on)
                    element.FocusChangeRequested += OnFocusChangeRequested;
            }
            if (root is IPageContainer<Page>)
                return;
            foreach (Element child in ((IElementController)root).LogicalChildren)
                Render(child, on);
        }

        void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs args)
        {
            var element = (VisualElement)sender;
            if (args.Focus)
            {
                if (Focused != null && Focused != element)
                    SetFocus(Focused, false);
                Focused = element;
                SetFocus(element, true);
                args.Result = true;
            }
            else
            {
                if (Focused == element)
                    Focused = null;
                SetFocus(element, false);
            }
        }

        static void SetFocus(VisualElement element, bool focused) =>
            ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);

        internal bool BackPressed()
        {
            if (Popup != null)
            {
                LightDismiss();
                return true;
            }
            return Top.SendBackButtonPressed();
        }
    }
}
