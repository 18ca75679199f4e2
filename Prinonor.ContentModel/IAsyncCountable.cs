using System.Threading.Tasks;

namespace Prinonor.ContentModel
{
    /// <summary>
    /// Provides method to asynchronously count the content of a class.
    /// </summary>
    public interface IAsyncCountable
    {
        /// <summary>
        /// Counts the content of this class.
        /// </summary>
        /// <returns>The amount of countable content in this class.</returns>
        Task<int> Count();
    }
}
