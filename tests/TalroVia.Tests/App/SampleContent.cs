/*
 * Helpers for the app tests: finding the sample content folder and polling until an asynchronous
 * result appears.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace TalroVia.Tests.App
{
    public static class SampleContent
    {
        /// <summary>
        /// The content folder the content-server stand-in ships.
        /// </summary>
        public static string Folder
        {
            get
            {
                // Walks up from the test binaries' directory until some ancestor holds the content
                // folder, so the output path's depth does not matter. Passing the root without a
                // match throws.
                for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                {
                    var content = Path.Combine(dir.FullName, "stubs", "SollalorServer", "content");
                    if (Directory.Exists(content)) return content;
                }
                throw new DirectoryNotFoundException("stubs/SollalorServer/content");
            }
        }

        public static async Task WaitUntil(Func<bool> condition, int seconds = 30)
        {
            // The timeout counts only the 50 ms delays, not the time spent in the condition. With
            // the default 30 seconds it throws when the count reaches 30 050, after 601 delays.
            for (var waited = 0; !condition(); waited += 50)
            {
                if (waited > seconds * 1000) throw new TimeoutException("Condition not met in time");
                await Task.Delay(50);
            }
        }
    }
}
