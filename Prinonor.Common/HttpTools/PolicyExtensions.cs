/*
 * Runs an async delegate through a Polly AsyncPolicy in fluent style and returns the policy's
 * ExecuteAsync task. The delegate is passed without being called, so the policy decides when, and
 * how often, it runs.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Prinonor.Common.HttpTools;
using Polly;

namespace Prinonor.Common.HttpTools
{
    public static class PolicyExtensions
    {
        public static Task<T> WithAsyncPolicy<T>(this Func<Task<T>> task, AsyncPolicy p)
        {
            return p.ExecuteAsync(task);
        }

        public static Task WithAsyncPolicy(this Func<Task> task, AsyncPolicy p)
        {
            return p.ExecuteAsync(task);
        }
    }
}
