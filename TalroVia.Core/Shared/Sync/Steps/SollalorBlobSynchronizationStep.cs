/*
 * A synchronization step that downloads blobs through the injected blob service, inside a Polly
 * wait-and-retry policy. It returns the same parameter it was given. Exceptions do not leave the
 * step: each one is logged with Serilog, reported to Sentry as an error message and added to the
 * parameter.
 */
using System;
using System.Threading.Tasks;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using Prinonor.EntityModel.Synchronization.Implementations.TaskFunction;
using Prinonor.EntityModel.Synchronization.Services.BlobServices;
using Polly;
using Sentry;
using Serilog;

namespace TalroVia.Core.Shared.Sync.Steps
{
    public class SollalorBlobSynchronizationStep : TaskFunction<SynchronizationParameter, SynchronizationParameter>
    {
        /// <summary>
        /// With zero retries the policy runs the sync only once. Raising it to n retries waits
        /// 2^attempt seconds between tries, for example 2, 4 and 8 seconds for three retries.
        /// </summary>
        private const int RetryCount = 0;

        private readonly int _concurrency;
        private readonly IBlobService _blobService;

        public SollalorBlobSynchronizationStep(int concurrency, IBlobService blobService)
        {
            _concurrency = concurrency;
            // A null blob service fails at construction. Concurrency is passed on to Sync
            // unchecked.
            _blobService = blobService ?? throw new ArgumentNullException(nameof(blobService));
        }

        protected override async Task<SynchronizationParameter> Execute(SynchronizationParameter parameter, System.Threading.CancellationToken ct, System.IProgress<ProgressState> progress)
        {
            //https://github.com/App-vNext/Polly
            try
            {
                var steps = new SteppedProgress(4, progress);
                steps.Start();

                // Only an AggregateException causes a retry. Any other exception goes straight to
                // the catch block.
                var retryBlobs =
                    Policy.Handle<AggregateException>()
                        .WaitAndRetryAsync(RetryCount, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)),
                            (m, timeSpan, retryCount, _) =>
                            {
                               Log.Information(m, "{nr} Versuche die Anfrage erneut mit einer Pause von {sec}", retryCount, timeSpan.Seconds.ToString());
                            });

                await retryBlobs.ExecuteAsync(() => _blobService.Sync(_concurrency, progress, ct)).ConfigureAwait(false);

                steps.Next();
            }
            catch (Exception e)
            {
                Log.Warning("Tritt hier eine TaskCanceledException auf, hat eine Anfrage vermutlich zu lange gedauert.");
                Log.Error(e, @$"Im {GetType().Name} ist ein Fehler aufgetreten.");

                SentrySdk.CaptureMessage($"Error while downloading blobs: {e}", SentryLevel.Error);

                // Adding the exception instead of rethrowing lets the step finish and pass the
                // error on inside the parameter.
                parameter.AddException(e);
            }

            return parameter;
        }
    }
}
