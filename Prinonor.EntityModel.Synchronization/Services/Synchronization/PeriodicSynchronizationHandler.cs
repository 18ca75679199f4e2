/*
 * Requests a synchronization on a repeating timer. Start sets the period and starts the timer, and
 * Stop halts it. On each tick the handler calls RequestSync and does not await the returned task.
 */
using Prinonor.Common.Extensions;
using System;
using System.Timers;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using Timer = System.Timers.Timer;

namespace Prinonor.EntityModel.Synchronization.Services.Synchronization
{
    public class PeriodicSynchronisationHandler
    {
        private readonly ISynchronizationService _synchronizationService;
        private readonly Timer _timer;

        public PeriodicSynchronisationHandler(ISynchronizationService synchronizationService)
        {
            _synchronizationService = synchronizationService ?? throw new ArgumentNullException(nameof(synchronizationService));
            // No interval is set here, so nothing ticks until Start is called. AutoReset keeps the
            // ticks repeating until Stop.
            _timer = new Timer { AutoReset = true };
            _timer.Elapsed += Timer_Elapsed;
        }

        private void Timer_Elapsed(object? sender, ElapsedEventArgs e)
        {
            // A tick already queued on the thread pool can still arrive after Stop, so Enabled is
            // checked to drop it.
            if (_timer.Enabled)
            {
                _synchronizationService.RequestSync().FireAndForget();
            }
        }

        internal void Start(TimeSpan interval)
        {
            // Interval must be positive, so a zero or negative TimeSpan makes this setter throw
            // ArgumentException.
            _timer.Interval = interval.TotalMilliseconds;
            _timer.Start();
        }

        internal void Stop()
        {
            _timer.Stop();
        }
    }
}
