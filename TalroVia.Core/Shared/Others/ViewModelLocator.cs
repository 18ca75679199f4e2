/*
 * Static properties give bindable access to four view models. Each getter asks Ioc.Default again,
 * and GetRequiredService throws if the type is not registered.
 */
using TalroVia.Core.Pages;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace TalroVia.Core.Shared.Others
{
    public class ViewModelLocator
    {
        public static MainViewModel MainViewModel => Ioc.Default.GetRequiredService<MainViewModel>();
        public static PopupViewModel PopupViewModel => Ioc.Default.GetRequiredService<PopupViewModel>();
        public static DetailViewModel DetailViewModel => Ioc.Default.GetRequiredService<DetailViewModel>();
        public static SyncViewModel SyncViewModel => Ioc.Default.GetRequiredService<SyncViewModel>();
    }
}
