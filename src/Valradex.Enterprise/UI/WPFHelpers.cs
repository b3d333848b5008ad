/*
 * Adds a Focus extension that queues the call on the application dispatcher at input priority
 * instead of focusing at once.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Valradex.Enterprise.UI
{
    public static class WPFHelpers
    {
        public static void RealFocus(this UIElement element)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input,
                new Action(delegate ()
                {
                    element.Focus();
                }));
        }
    }
}
