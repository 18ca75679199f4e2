namespace TalroVia.Core.Pages
{
    /// <summary>
    /// Represents the type of page.
    /// </summary>
    public enum PageType
    {
        /// <summary>
        /// Systems page type.
        /// </summary>
        Systems,

        /// <summary>
        /// Services page type.
        /// </summary>
        Services,
        /// <summary>
        /// Topics page type.
        /// </summary>
        Topics,
        /// <summary>
        /// References page type.
        /// </summary>
        References,
        /// <summary>
        /// About page type.
        /// </summary>
        About,
        /// <summary>
        /// Not declared page type.
        /// </summary>
        NotDeclared
    }

}
