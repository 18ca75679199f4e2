// Stand-in for ReactiveUI.Fody.Helpers.ObservableAsPropertyExtensions: ToPropertyEx keeps the value of a get-only
// auto-property in step with an observable, writing its compiler-generated backing field and raising the change events.
using System;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reflection;

namespace ReactiveUI.Fody.Helpers
{
    public static class ObservableAsPropertyExtensions
    {
        public static ObservableAsPropertyHelper<TRet> ToPropertyEx<TObj, TRet>(
            this IObservable<TRet> item,
            TObj source,
            Expression<Func<TObj, TRet>> property,
            TRet initialValue = default,
            bool deferSubscription = false,
            IScheduler scheduler = null)
            where TObj : ReactiveObject
        {
            var name = ((MemberExpression) property.Body).Member.Name;
            var field = BackingField(typeof(TObj), name);

            return new ObservableAsPropertyHelper<TRet>(
                item,
                value =>
                {
                    // ReactiveUI.Fody stores the helper in a woven field that the property getter
                    // reads, while this stub copies each value into the auto-property's backing
                    // field instead.
                    field.SetValue(source, value);
                    source.RaisePropertyChanged(name);
                },
                _ => source.RaisePropertyChanging(name),
                initialValue,
                deferSubscription,
                scheduler);
        }

        private static FieldInfo BackingField(Type type, string propertyName)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var field = t.GetField($"<{propertyName}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null) return field;
            }
            throw new InvalidOperationException($"{type.Name}.{propertyName} is no auto-property with [ObservableAsProperty]");
        }
    }
}
