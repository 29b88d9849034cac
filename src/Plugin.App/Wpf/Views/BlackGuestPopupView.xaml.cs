/*
 * Builds the guest-monitor window, centred on the first non-primary screen. The logo shows only
 * when EnabledLogo is true; Hidden keeps its layout space. The private constructor makes Generator
 * the only way to create the window, after PluginContext is initialised.
 */
using Awesome.Iiko.ViewSession.Helpers;
using Plugin.App.Helpers;
using System.Windows;

namespace Plugin.App.Wpf.Views
{
    /// <summary>
    /// Чёрный экран на весь второй (гостевой) монитор
    /// </summary>
    public partial class BlackGuestPopupView : Window
    {
        private BlackGuestPopupView()
        {
            InitializeComponent();
        }

        public static Window Generator()
        {
            var window = new BlackGuestPopupView();
            window.Logo.Visibility = PluginContext.FpsConfig.EnabledLogo == true ? Visibility.Visible : Visibility.Hidden;
            WindowHelper.CenterWindow(window, ScreenHelper.GetScreen(item => !item.Primary));
            return window;
        }
    }
}
