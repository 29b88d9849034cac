/*
 * A three-button dialog, cancel, add or skip, that hands each choice back to the caller through a
 * callback. Instances come only from Generator, which centres the window. Each button runs its
 * callback once and then closes the window.
 */
using Plugin.App.Helpers;
using System;
using System.Windows;

namespace Plugin.App.Wpf.Views
{
    /// <summary>
    /// Предложение кассиру добавить оплату NewPay
    /// </summary>
    public partial class ChooserPopupView : Window
    {
        private readonly Action _onCancel;
        private readonly Action _onAdd;
        private readonly Action _onSkip;

        private ChooserPopupView(Action onCancel, Action onAdd, Action onSkip)
        {
            InitializeComponent();
            _onCancel = onCancel;
            _onAdd = onAdd;
            _onSkip = onSkip;
        }

        public static Window Generator(Action onCancel, Action onAdd, Action onSkip)
        {
            var window = new ChooserPopupView(onCancel, onAdd, onSkip);
            WindowHelper.CenterWindow(window);
            return window;
        }

        private void OnCancelClick(object sender, RoutedEventArgs e) => Finish(_onCancel);

        private void OnAddClick(object sender, RoutedEventArgs e) => Finish(_onAdd);

        private void OnSkipClick(object sender, RoutedEventArgs e) => Finish(_onSkip);

        /// <summary>
        /// The callback runs before Close, so it still sees the window open; if the callback
        /// throws, Close is not reached.
        /// </summary>
        private void Finish(Action action)
        {
            action();
            Close();
        }
    }
}
