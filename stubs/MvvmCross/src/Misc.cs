// Stand-in for MvvmCross's value converters, view models and exception helpers.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace MvvmCross.Converters
{
    /// <summary>
    /// A value that is not a TFrom throws here, while MvvmCross catches the failure and returns an
    /// unset value.
    /// </summary>
    public abstract class MvxValueConverter<TFrom, TTo>
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert((TFrom) value, targetType, parameter, culture);
        }

        protected abstract TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture);
    }
}

namespace MvvmCross.ViewModels
{
    public abstract class MvxViewModel
    {
        public virtual Task Initialize() => Task.CompletedTask;

        public virtual void ViewDestroy(bool viewFinishing = true)
        {
        }
    }
}

namespace MvvmCross.Exceptions
{
    public static class MvxExceptionExtensions
    {
        public static string ToLongString(this Exception exception) => exception.ToString();
    }
}
