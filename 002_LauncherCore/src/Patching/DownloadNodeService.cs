/*
 * Gets the download nodes from the launcher API and measures how fast each one answers, so
 * downloads try the best node first. GetNodesAsync caches each fresh list to a file and falls back
 * to that file on network or server errors. In both cases it keeps only nodes whose base URL
 * passes the web-URL check. MeasureLatencyAsync records each HEAD round trip, or null for an
 * unreachable node, in the shared NodeLatencyCache. OrderForDownload reads that cache back and
 * lets Order rank the candidates.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Serialization;
using Launcher.Core.Api;
using Launcher.Core.Platform;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Launcher.Core.Patching;

public sealed partial class DownloadNodeService : IDownloadNodeService
{
    private static readonly TimeSpan LatencyTimeout = TimeSpan.FromSeconds(5);

    private readonly ILauncherApiClient _api;
    private readonly HttpClient _httpClient;
    private readonly LauncherPaths _paths;
    private readonly IOptions<ApiOptions> _apiOptions;
    private readonly NodeLatencyCache _latencies;
    private readonly ILogger<DownloadNodeService> _logger;

    public DownloadNodeService(
        ILauncherApiClient api,
        HttpClient httpClient,
        LauncherPaths paths,
        IOptions<ApiOptions> apiOptions,
        NodeLatencyCache latencies,
        ILogger<DownloadNodeService> logger)
    {
        _api = api;
        _httpClient = httpClient;
        _paths = paths;
        _apiOptions = apiOptions;
        _latencies = latencies;
        _logger = logger;
    }

    /// <summary>
    /// Tries, in order, the node whose Id equals preferredId, then the first IsDefault node, then
    /// the first node. A null preferredId never matches an Id, and the result is null only for an
    /// empty list.
    /// </summary>
    public static DownloadNodeDto? Select(IReadOnlyList<DownloadNodeDto> nodes, long? preferredId)
    {
        var node = nodes.FirstOrDefault(node => node.Id == preferredId);
        node ??= nodes.FirstOrDefault(node => node.IsDefault);

        return node ?? (nodes.Count > 0 ? nodes[0] : null);
    }

    public static IReadOnlyList<DownloadNodeDto> Order(
        IReadOnlyList<DownloadNodeDto> nodes,
        long? preferredId,
        IReadOnlyDictionary<long, TimeSpan?>? latencies = null)
    {
        // Select returns null only when nodes is empty, so an empty input yields an empty order.
        var first = Select(nodes, preferredId);

        if (first is null)
        {
            return [];
        }

        // The server's default node goes second, after the chosen one. Its Id must differ from
        // first's, so a default that was already selected is not added twice.
        var fallbackDefault = nodes.FirstOrDefault(node => node.IsDefault && node.Id != first.Id);

        // Un nodo sin medición queda entre los medidos y los inalcanzables.
        (int Rank, TimeSpan Latency) Rank(DownloadNodeDto node)
        {
            // Example: A measured at 80 ms ranks (0, 80 ms), B absent from the dictionary ranks
            // (1, 0), and C stored as null ranks (2, 0), giving A, B, C.
            if (latencies is null || !latencies.TryGetValue(node.Id, out var value))
            {
                return (1, TimeSpan.Zero);
            }

            return value is { } measured ? (0, measured) : (2, TimeSpan.Zero);
        }

        var ordered = new List<DownloadNodeDto> { first };

        if (fallbackDefault is not null)
        {
            ordered.Add(fallbackDefault);
        }

        // Stable: equal ranks and latencies keep the given relative order. Unreachable
        // nodes land last without ever being removed from the candidates.
        ordered.AddRange(nodes
            .Where(node => node.Id != first.Id && node.Id != fallbackDefault?.Id)
            .OrderBy(node => Rank(node).Rank)
            .ThenBy(node => Rank(node).Latency));

        return ordered;
    }

    public IReadOnlyList<DownloadNodeDto> OrderForDownload(IReadOnlyList<DownloadNodeDto> nodes, long? preferredId)
    {
        // Only nodes found in the cache get an entry. Absent nodes rank as unmeasured, while
        // cached null entries rank as unreachable.
        var measured = new Dictionary<long, TimeSpan?>();

        foreach (var node in nodes)
        {
            if (_latencies.TryGet(node.Id, out var latency))
            {
                measured[node.Id] = latency;
            }
        }

        return Order(nodes, preferredId, measured);
    }

    public async Task<IReadOnlyList<DownloadNodeDto>> GetNodesAsync(CancellationToken cancellationToken = default)
    {
        List<DownloadNodeDto> nodes;

        try
        {
            // The API list is cached before URL filtering, and the filter runs again on a cached
            // list, so both paths return the same subset.
            nodes = (await _api.GetDownloadNodesAsync(cancellationToken).ConfigureAwait(false)).ToList();
            await CacheFile.WriteAsync(
                _paths.NodesCacheFile, nodes, PatchCacheJsonContext.Default.ListDownloadNodeDto,
                _logger, cancellationToken).ConfigureAwait(false);
        }
        catch (ApiException exception) when (exception.Kind is ApiErrorKind.Network or ApiErrorKind.Server)
        {
            // Only Network and Server failures fall back to the file. Other ApiException kinds
            // propagate, and with no cached file the original exception is rethrown.
            var cached = await CacheFile.ReadAsync(
                _paths.NodesCacheFile, PatchCacheJsonContext.Default.ListDownloadNodeDto,
                _logger, cancellationToken).ConfigureAwait(false);

            if (cached is null)
            {
                throw;
            }

            nodes = cached;
        }

        // An absolute node URL from the API is not trusted: it must pass the same
        // safety rules as any other server-controlled URL.
        return nodes.Where(node => SafeUrl.TryParseWebUrl(node.BaseUrl, _apiOptions.Value.AllowInsecureHttp, out _)).ToList();
    }

    public async Task<TimeSpan?> MeasureLatencyAsync(DownloadNodeDto node, CancellationToken cancellationToken = default)
    {
        // A URL that fails the check is stored as unreachable, so Order ranks the node last
        // without a request being sent.
        if (!SafeUrl.TryParseWebUrl(node.BaseUrl, _apiOptions.Value.AllowInsecureHttp, out var address))
        {
            _latencies.Set(node.Id, null);
            return null;
        }

        // The linked source cancels the request either when the caller cancels or after the
        // five-second LatencyTimeout.
        using var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

        timeout.CancelAfter(LatencyTimeout);

        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Head, address);
            // Timing starts once the request is built. With ResponseHeadersRead it stops when the
            // headers arrive, and the status code is not inspected.
            var clock = Stopwatch.StartNew();

            using var response = await _httpClient
                .SendAsync(request, HttpCompletionOption.ResponseHeadersRead, timeout.Token)
                .ConfigureAwait(false);

            var elapsed = clock.Elapsed;

            _latencies.Set(node.Id, elapsed);

            return elapsed;
        }
        catch (Exception exception) when ((exception is HttpRequestException or OperationCanceledException)
            && !cancellationToken.IsCancellationRequested)
        {
            // Only the node's name is logged, never its URL.
            LogUnreachable(_logger, node.Name);

            // Reached only on HTTP failures or the internal timeout. When the caller's own token
            // is cancelled, the filter fails and the exception propagates without touching the
            // cache.
            _latencies.Set(node.Id, null);

            return null;
        }
    }

    [LoggerMessage(Level = LogLevel.Information, Message = "El nodo de descarga {Name} no responde")]
    private static partial void LogUnreachable(ILogger logger, string name);
}
