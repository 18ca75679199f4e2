namespace Prinonor.ContentModel.Preparation
{
    /// <summary>
    /// Strategy mechanism for object preparation.
    /// </summary>
    public interface IPreparationStrategy
    {
        bool CanPrepare(object input);

        object Prepare(object input);
    }

    /// <summary>
    /// Strategy mechanism for object preparation.
    /// </summary>
    public interface IPreparationStrategy<out TOutput> : IPreparationStrategy
    {
        /// <summary>
        /// Hides the object-returning Prepare. Implementations must still provide both, because
        /// callers holding the base interface reach the untyped one.
        /// </summary>
        new TOutput Prepare(object input);
    }

    /// <summary>
    /// Strategy mechanism for object preparation.
    /// </summary>
    public interface IPreparationStrategy<in TInput, out TOutput> : IPreparationStrategy<TOutput>, IPreparationStrategy
    {
        bool CanPrepare(TInput input);

        new TOutput Prepare(TInput input);
    }
}
