/*
 * Extension methods that forward visibility changes, with an optional state object, to any object
 * implementing IVisibilityAgnostic. A null receiver or an object that does not implement the
 * interface is silently ignored, because the type test fails.
 */
namespace Prinonor.Common.Views
{
    public static class VisibilityAgnostics
    {
        public static void RaiseBecameVisible<T>(this T obj, object state = null) where T : class
        {
            if (obj is IVisibilityAgnostic agnostic)
            {
                agnostic.BecameVisible(state);
            }
        }
        
        public static void RaiseBecameInvisible<T>(this T obj, object state = null) where T : class
        {
            if (obj is IVisibilityAgnostic agnostic)
            {
                agnostic.BecameInvisible(state);
            }
        }
        
    }
}
