using System;
using System.Windows.Threading;

namespace Valradex.Enterprise.Framework
{
    /// <summary>
    /// Runs an action on the dispatcher once a delay has passed since the last call to Delay; each
    /// call starts the delay again.
    /// </summary>
    public class Debouncer
    {
        private readonly DispatcherTimer _timer;

        public Debouncer(TimeSpan delay, Action action)
        {
            _timer = new DispatcherTimer { Interval = delay };
            _timer.Tick += (sender, e) =>
            {
                _timer.Stop();
                action();
            };
        }

        public void Delay()
        {
            _timer.Stop();
            _timer.Start();
        }
    }
}
