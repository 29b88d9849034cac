/*
 * Positions WPF windows on a Windows Forms screen, using the primary screen when none is given.
 * Screen bounds are in physical pixels while WPF sizes are in device-independent points. The
 * converters therefore scale by the ratio between the primary screen's working area in points
 * (SystemParameters.WorkArea) and the same area in pixels.
 */
using Plugin.App.Enums;
using System.Windows;

namespace Plugin.App.Helpers
{
    public static class WindowHelper
    {
        /// <summary>
        /// Расположить окно по центру экрана
        /// </summary>
        public static void CenterWindow(Window window, System.Windows.Forms.Screen screen = null)
        {
            screen ??= System.Windows.Forms.Screen.PrimaryScreen;

            var width = screen.Bounds.Width;
            var height = screen.Bounds.Height;
            var top = screen.Bounds.Top;
            var left = screen.Bounds.Left;

            // Centring is done in pixels: the window size is converted to pixels, centred within
            // the screen bounds, then converted back. Example at a 1.5 scale: a height of 400
            // points is 600 px; on a 1080 px screen with top 0, (1080 - 600) / 2 = 240 px, which
            // becomes 160 points.
            window.Top = PixelsToPoints((int)(top + (height - PointsToPixels(window.Height, Direction.Y)) / 2), Direction.Y);
            window.Left = PixelsToPoints((int)(left + (width - PointsToPixels(window.Width, Direction.X)) / 2), Direction.X);
        }

        /// <summary>
        /// Расположить окно в левой половине экрана
        /// </summary>
        public static void LeftWindow(Window window, System.Windows.Forms.Screen screen = null)
        {
            screen ??= System.Windows.Forms.Screen.PrimaryScreen;

            var width = screen.Bounds.Width;
            var height = screen.Bounds.Height;

            // Position comes from the working area, but the size comes from the full bounds, with
            // half the full width. For example, a width of 1920 px gives 960 px before conversion.
            window.Top = PixelsToPoints(screen.WorkingArea.Location.Y, Direction.Y);
            window.Left = PixelsToPoints(screen.WorkingArea.Location.X, Direction.X);
            window.Height = PixelsToPoints(height, Direction.Y);
            window.Width = PixelsToPoints(width / 2, Direction.X);
        }

        /// <summary>
        /// Конвертер пиксели в точки
        /// </summary>
        public static double PixelsToPoints(int pixels, Direction direction)
        {
            // Both converters use the primary screen's ratio, even for a window placed on another
            // screen.
            return direction == Direction.X
                ? pixels * SystemParameters.WorkArea.Width / System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width
                : pixels * SystemParameters.WorkArea.Height / System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
        }

        /// <summary>
        /// Конвертер точки в пиксели
        /// </summary>
        public static double PointsToPixels(double wpfPoints, Direction direction)
        {
            return direction == Direction.X
                ? wpfPoints * System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width / SystemParameters.WorkArea.Width
                : wpfPoints * System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height / SystemParameters.WorkArea.Height;
        }
    }
}
