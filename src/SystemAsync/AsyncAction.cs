using System.Threading;
using System.Threading.Tasks;

namespace SystemAsync
{
    /// <summary>
    /// An asynchronous action that observes a cancellation token.
    /// </summary>
    public delegate Task AsyncAction(CancellationToken ct);
}
