using System;
using System.Threading;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    /// <summary>
    /// 指数バックオフ遅延を提供します。
    /// </summary>
    public static class ExponentialBackoff
    {
        /// <summary>
        /// 指数バックオフのタイムアウトミリ秒数を取得します。
        /// </summary>
        /// <param name="retries">再試行回数。</param>
        /// <returns>タイムアウトミリ秒数。</returns>
        public static int GetTimeoutMilliseconds(int retries)
        {
            // The delay doubles with each retry, starting from 1 second: retries 0 gives 1000 ms
            // and retries 5 gives 32000 ms. When retries is about 31 or higher, the value exceeds
            // int.MaxValue.
            return (int)Math.Round(TimeSpan.FromSeconds(Math.Pow(2, retries)).TotalMilliseconds);
        }

        /// <summary>
        /// 指数バックオフのタイムアウトの非同期遅延を表します。
        /// </summary>
        /// <param name="retries">再試行回数。</param>
        /// <param name="cancellationToken">Token that can be used to cancel the operation.</param>
        /// <returns>タイムアウトの非同期遅延を表すタスク。</returns>
        public static async Task DelayAsync(int retries, CancellationToken cancellationToken)
        {
            // Uses the same 2^retries seconds as GetTimeoutMilliseconds. For very large retries,
            // the TimeSpan or Task.Delay limits throw.
            await Task.Delay(TimeSpan.FromSeconds(Math.Pow(2, retries)), cancellationToken);
        }
    }
}
