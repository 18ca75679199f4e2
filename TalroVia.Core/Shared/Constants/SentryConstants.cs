/*
 * Environment name and DSN used to configure Sentry error reporting.
 */
namespace TalroVia.Core.Shared.Constants
{
    public static class SentryConst
    {
        public const string Environment = "Dev";

        public const string Dsn = "https://SENTRY_PUBLIC_KEY@sentry.example/0";
    }
}
