namespace TalroVia.WinUI.Activation;

/// <summary>
/// Handles the activations whose arguments are of type <typeparamref name="T"/>.
/// </summary>
public abstract class ActivationHandler<T> : IActivationHandler
    where T : class
{
    /// <summary>
    /// By default every argument of type T is accepted.
    /// </summary>
    protected virtual bool CanHandleInternal(T args) => true;

    protected abstract Task HandleInternalAsync(T args);

    public bool CanHandle(object args) => args is T typedArgs && CanHandleInternal(typedArgs);

    /// <summary>
    /// Call CanHandle first; the cast throws for arguments of any other type.
    /// </summary>
    public Task HandleAsync(object args) => HandleInternalAsync((T)args);
}
