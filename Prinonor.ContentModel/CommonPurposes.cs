namespace Prinonor.ContentModel
{
    /// <summary>
    /// Commonly used purpose terms for error descriptions.
    /// </summary>
    public static class CommonPurposes
    {
        /// <summary>
        /// Values for the optional purpose argument of
        /// IErrorDescriptionBuilder.ErrorDescriptionForException.
        /// </summary>
        public const string LoadingPurpose = "loading";
        public const string InsertingPurpose = "inserting";
        public const string UpdatingPurpose = "updating";
        public const string DeletingPurpose = "deleting";
        public const string PersistingPurpose = "persisting";
    }
}
