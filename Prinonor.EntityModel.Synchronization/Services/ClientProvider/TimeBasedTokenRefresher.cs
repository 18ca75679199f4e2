/*
 * Schedules an access-token refresh ahead of its expiry using a one-shot timer. UpdateTimer stops
 * any pending timer. It then arms the timer to fire once the remaining lifetime shrinks to the
 * provider's TimeUntilExpirationIn margin, or refreshes at once if the token is already inside
 * that margin. Each refresh is started without being awaited.
 */
using System;
using System.Timers;
using Prinonor.Common.Extensions;
using Prinonor.Common.Util;
using Prinonor.EntityModel.Synchronization.HttpTools;
using Prinonor.EntityModel.Synchronization.Models.Login;
using Timer = System.Timers.Timer;

namespace Prinonor.EntityModel.Synchronization.Services.ClientProvider
{
  public class TimeBasedTokenRefresher
  {
    private readonly RefreshingDelegatingHandler _tokenHandler;
    private readonly IRefreshingDelegatingDataProvider _dataProvider;
    private readonly Timer _refreshTimer;

    public TimeBasedTokenRefresher(RefreshingDelegatingHandler tokenHandler, IRefreshingDelegatingDataProvider dataProvider)
    {
      _tokenHandler = tokenHandler ?? throw new ArgumentNullException(nameof(tokenHandler));
      _dataProvider = dataProvider ?? throw new ArgumentNullException(nameof(dataProvider));
      // With AutoReset off, the timer fires once per UpdateTimer call and is only re-armed when
      // UpdateTimer runs again.
      _refreshTimer = new Timer {AutoReset = false};
      _refreshTimer.Elapsed += On_RefreshTimer_Elapsed;
    }

    void On_RefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
      RefreshAuthentication();
    }

    protected void UpdateTimer(IAuthentication authentication)
    {
      // Disable refresh timer if it's already runnung
      _refreshTimer.Enabled = false;

      // A null authentication leaves the timer stopped and schedules nothing.
      if (authentication != null)
      {
        var tokenLifetimeRemaining = authentication.AccessTokenExpiryDate - DateTimeOffset.Now;
        var timeUntilExpirationIn = _dataProvider.TimeUntilExpirationIn;
        if (tokenLifetimeRemaining > timeUntilExpirationIn)
        {
          try
          {
            // Refresh when token has a bit in hand since this'll line up a refresh automatically
            var forceRefreshTimespan = tokenLifetimeRemaining - timeUntilExpirationIn;
            // Timer.Interval rejects values above int.MaxValue milliseconds (about 24.8 days), so
            // longer waits are capped at that value.
            if (forceRefreshTimespan.TotalMilliseconds > int.MaxValue)
            {
              _refreshTimer.Interval = int.MaxValue;
            }
            else
            {
              _refreshTimer.Interval = forceRefreshTimespan.TotalMilliseconds;
            }

            _refreshTimer.Enabled = true;
          }
          catch (Exception e1)
          {
            e1.ToString();
          }
        }
        else
        {
          // The token is already at or inside the margin, so the refresh starts immediately
          // instead of waiting for the timer.
          RefreshAuthentication();
        }
      }
    }

    private void RefreshAuthentication()
    {
      // The refresh task is not awaited. When triggered by Elapsed, it starts on a thread-pool
      // thread.
      _tokenHandler.RefreshTokenIfExpired().FireAndForget();
    }
  }
}
