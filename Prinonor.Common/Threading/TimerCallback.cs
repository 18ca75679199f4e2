namespace Prinonor.Common.Threading
{
  /// <summary>
  /// The object that is invoked when the timer restarts
  /// </summary>
  /// <param name="state">The state object passed to the timer</param>
  public delegate void TimerCallback(object state);
}
