using System;
using System.Windows;
using System.Windows.Input;

namespace ScrollOffsetBinding
{
    /// <summary>
    /// Tells a double click from the mouse button events of one element: the second click must
    /// come on the same sender, within a short time and a few pixels of the first.
    /// </summary>
    public static class MouseButtonHelper
    {
        private static readonly TimeSpan DoubleClickTime = TimeSpan.FromMilliseconds(500);
        private const double DoubleClickDistance = 4;

        private static object lastSender;
        private static DateTime lastClickTime;
        private static Point lastPosition;

        /// <summary>
        /// True when this click follows the one before as described above; otherwise this click is
        /// remembered as the first of a possible double click.
        /// </summary>
        public static bool IsDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DateTime now = DateTime.Now;
            Point position = e.GetPosition(null);

            if (sender == lastSender
                && now - lastClickTime <= DoubleClickTime
                && Math.Abs(position.X - lastPosition.X) <= DoubleClickDistance
                && Math.Abs(position.Y - lastPosition.Y) <= DoubleClickDistance)
            {
                return true;
            }

            lastSender = sender;
            lastClickTime = now;
            lastPosition = position;

            return false;
        }
    }
}
