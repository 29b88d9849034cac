// Stand-in for the maker's Awesome.Iiko.ViewSession: shows a plugin's WPF window modally on its own STA thread.
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using Screen = System.Windows.Forms.Screen;

namespace Awesome.Iiko.ViewSession
{
    /// <summary>
    /// Показ окон плагина; хранит не окно, а действие, которое его закрывает
    /// </summary>
    public class ViewController
    {
        private Action _close;

        /// <summary>
        /// Показывает окно модально в своём STA-потоке и возвращается, когда оно закрыто
        /// </summary>
        public void ShowView(Func<Window> generator)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    var window = generator();
                    _close = () => window.Dispatcher.Invoke(window.Close);
                    window.ShowDialog();
                }
                catch (Exception exception)
                {
                    error = exception;
                }
                finally
                {
                    _close = null;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Закрывает показанное окно, если оно есть
        /// </summary>
        public void Close() => _close?.Invoke();
    }
}

namespace Awesome.Iiko.ViewSession.Helpers
{
    public static class ScreenHelper
    {
        /// <summary>
        /// Первый экран, подходящий под условие, или null
        /// </summary>
        public static Screen GetScreen(Func<Screen, bool> predicate) => Screen.AllScreens.FirstOrDefault(predicate);
    }
}
