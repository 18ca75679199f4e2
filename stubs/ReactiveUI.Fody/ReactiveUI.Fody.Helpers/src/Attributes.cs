// Stand-in for ReactiveUI.Fody.Helpers' attributes: the weaver in stubs/ReactiveUI.Fody makes the setter of each [Reactive]
// auto-property raise property changes; [ObservableAsProperty] marks a get-only property that ToPropertyEx keeps in step.
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ObservableAsPropertyAttribute : Attribute
    {
    }
}
