/*
 * Carries an untyped context object and parameter for navigation; Create sets both, and each
 * defaults to null.
 */
namespace TalroVia.Core.Shared.Others;

public class NavigationContext
{
    public object Context { get; set; }

    public object Parameter { get; set; }

    public static NavigationContext Create(object context = null, object parameter = null)
    {
        return new NavigationContext()
        {
            Context = context, 
            Parameter = parameter
        };
    }
}
