/*
 * Holds the read-only settings of one graph server and shows each of them, under a readable name,
 * as a diagnostic property. Two URIs are derived from the port and the dataset name.
 */
using System;
using System.ComponentModel;
using Vallavan.Basis;

namespace Vallavan.Graph.Server;

public sealed partial class GraphServerConfiguration
{
    internal readonly string triplesPath;
    internal readonly Ulid serviceId;
    internal readonly PortNumber port;
    internal readonly string appDataPath;
    internal readonly string appPath;
    internal readonly string datasetBaseName;
    internal readonly string datasetName;

    [DisplayName("Id")]
    [DiagnosticAttribute]
    public Ulid Id => serviceId;

    /// <summary>
    /// The display name says database path, but the value is appPath.
    /// </summary>
    [DisplayName("Database path")]
    [DiagnosticAttribute]
    public string AppPath => appPath;

    [DisplayName("Dataset base name")]
    [DiagnosticAttribute]
    public string DatasetBaseName => datasetBaseName;

    [DisplayName("Dataset name")]
    [DiagnosticAttribute]
    public string DatasetName => datasetName;

    [DisplayName("Triples path")]
    [DiagnosticAttribute]
    public string TriplesDataPath => triplesPath;

    [DisplayName("Server app data path")]
    [DiagnosticAttribute]
    public string AppDataPath => appDataPath;

    [DisplayName("Server port")]
    [DiagnosticAttribute]
    public PortNumber Port => port;

    /// <summary>
    /// The port goes into a fresh localhost URI ending in '/', so each read builds a new Uri.
    /// </summary>
    [DisplayName("Server uri")]
    [DiagnosticAttribute]
    public Uri ServerUri =>
        new($"http://localhost:{this.Port}/");

    /// <summary>
    /// Because ServerUri ends in '/', the relative part is appended: with dataset name "ds" the
    /// result is the server URI followed by "ds/query".
    /// </summary>
    [DisplayName("Server dataset query uri")]
    [DiagnosticAttribute]
    public Uri ServerDatasetQueryUri => new(ServerUri, $"{DatasetName}/query");
}
