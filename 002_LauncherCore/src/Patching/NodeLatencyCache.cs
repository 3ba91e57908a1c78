using System.Collections.Concurrent;
namespace Launcher.Core.Patching;
/// Latencias medidas de los nodos de descarga, por id de nodo.
public sealed class NodeLatencyCache
{
    /// <summary>
    /// A null value means the node was measured but gave no latency, which is not the same as no
    /// entry.
    /// </summary>
    private readonly ConcurrentDictionary<long, TimeSpan?> _latencies = new();
    public void Set(long nodeId, TimeSpan? latency) => _latencies[nodeId] = latency;
    public bool TryGet(long nodeId, out TimeSpan? latency) => _latencies.TryGetValue(nodeId, out latency);
}
