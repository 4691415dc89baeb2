/*
 * Drives the feature-telemetry collector end to end against the site fixture, whose kept requests
 * record every post. Tests raise feature events through the static `FeatureTelemetry` entry point
 * and then run one collection synchronously. Each test then inspects the "create" or "check"
 * bodies the site kept. `AppTelemetryContext` supplies the consent, licence and workspace lookups
 * the collector reads when it builds a collection, and a small AL workspace is indexed so that an
 * event can name an object. The last test checks the feature metadata table against the attributes
 * on each enum field.
 */
using System.Reflection;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Basis.Crypto;
using Vallavan.ALParser;
using Vallavan.ALParser.Common;
using Vallavan.FileSystem;
using Vallavan.Index;
using Vallavan.Syntax;
using Vallavan.Prism.Site.FeatureTelemetry;
using Vallavan.Workspace;

namespace Prism.Tests;

/// The context the desktop app hands the collector: the user's consent, the licence, and the open workspaces.
sealed class AppTelemetryContext : IFeatureTelemetryContext
{
  /// <summary>
  /// Settable so that a test can withdraw consent partway through.
  /// </summary>
  public bool IsTelemetryAllowed { get; set; } = true;
  /// <summary>
  /// Set only through ServerDisableTelemetry, which the collector calls when the site disables
  /// telemetry.
  /// </summary>
  public bool DisabledByServer { get; private set; }
  public Dictionary<WorkspaceId, WorkspaceSourceRef> Sources { get; } = new();
  public Dictionary<WorkspaceId, WorkspaceSymbolIndex> Symbols { get; } = new();

  public string LicenseProfile => "ce";
  public string LicenseMachineCode => "machine-of-ann";
  public FSharpValueOption<string> LicenseHash => FSharpValueOption<string>.ValueNone;
  public void ServerDisableTelemetry() => DisabledByServer = true;

  /// <summary>
  /// Turns a dictionary miss into ValueNone, the form the collector expects.
  /// </summary>
  public FSharpValueOption<WorkspaceSymbolIndex> TryFindSymbols(WorkspaceId workspaceId) =>
    Symbols.TryGetValue(workspaceId, out var symbols) ? FSharpValueOption<WorkspaceSymbolIndex>.NewValueSome(symbols) : FSharpValueOption<WorkspaceSymbolIndex>.ValueNone;

  public FSharpValueOption<WorkspaceSourceRef> TryFindSourceRef(WorkspaceId workspaceId) =>
    Sources.TryGetValue(workspaceId, out var source) ? FSharpValueOption<WorkspaceSourceRef>.NewValueSome(source) : FSharpValueOption<WorkspaceSourceRef>.ValueNone;
}

/// <summary>
/// The tests share one fixture through a collection, so xUnit does not run them in parallel with
/// each other.
/// </summary>
[Collection(SiteCollection.Name)]
public class FeatureTelemetryTests
{
  static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
  readonly SiteStandInFixture fixture;

  /// <summary>
  /// The fixture is shared, so each test first clears the posts kept by earlier tests and turns
  /// telemetry back on at the site.
  /// </summary>
  public FeatureTelemetryTests(SiteStandInFixture fixture)
  {
    this.fixture = fixture;
    fixture.Site.Kept.Clear();
    fixture.Site.TelemetryEnabled = true;
  }

  /// <summary>
  /// Keeps only the bodies posted to one telemetry endpoint, such as "create" or "check", and
  /// parses each as JSON.
  /// </summary>
  List<JsonElement> Posted(string what) =>
    fixture.Site.Kept.Where(k => k.Path == $"api/integration/telemetry/{what}").Select(k => JsonDocument.Parse(k.Body).RootElement).ToList();

  /// <summary>
  /// Runs one collection synchronously. The result is the delay the collector returns, or none when
  /// nothing is scheduled.
  /// </summary>
  static FSharpOption<TimeSpan> Collect(FeatureTelemetryCollector collector) =>
    FSharpAsync.RunSynchronously(collector.CollectAsync(Timeout), null, null);

  /// <summary>
  /// Raises a feature event. A missing workspace becomes no option, and a null symbol stays an F#
  /// None.
  /// </summary>
  static void Use(FeatureEventKind feature, WorkspaceId workspace = null, FSharpOption<int> symbol = null) =>
    FeatureTelemetry.Trigger(TelemetryEventKind.NewFeature(feature), workspace is null ? null : FSharpOption<WorkspaceId>.Some(workspace), symbol, null);

  /// The symbol index of a workspace of one module with one AL file.
  static WorkspaceSymbolIndex IndexOf(string al)
  {
    // The module file must be added before the AL file. The AL file's module id matches the id
    // written into app.json, which ties it to that module.
    var builder = new WorkspaceSymbolIndexBuilder(new WorkspaceSymbolIndexBuilderOptions(null, NullFileProvider.Singleton, new LogCapture().Logger));
    var moduleId = Guid.NewGuid();
    var appJson = $"{{\"id\":\"{moduleId}\",\"name\":\"Boxes\",\"publisher\":\"Contoso\",\"version\":\"1.0.0.0\"}}";
    SourceFileInfo Source(string path, Guid module, string text) =>
      new(new FileStamp(FilePath.New(path), DateTimeOffset.UnixEpoch, null), module, new SourceFileContent(() => text));
    builder.AddAsync(WorkspaceFile.NewModuleFile(FSharpAsync.RunSynchronously(ModuleParser.parseAsync(Source("app.json", Guid.Empty, appJson)), null, null))).Wait();
    builder.AddAsync(WorkspaceFile.NewCompilationUnitFile(AlSourceParser.parse(Source("Box.al", moduleId, al),
      SetModule.Empty<PreprocessorSymbol>(), FSharpList<CompilerDirective>.Empty))).Wait();
    return builder.ToImmutable(null);
  }

  [Fact]
  public async Task TriggeredEventsArePostedAsOneCollectionOnlyWhenTheUserAllowsTelemetry()
  {
    var context = new AppTelemetryContext();
    var workspace = new WorkspaceId(Ulid.NewUlid());
    context.Sources[workspace] = new WorkspaceSourceRef.Directory(FilePath.New("/home/ann/app"));
    context.Symbols[workspace] = IndexOf("codeunit 50100 \"Box Mgt\" { }");
    await using var collector = FeatureTelemetryCollector.New(context, new LogCapture().Logger);

    // Symbol 0 refers to the only object in the indexed file, codeunit 50100.
    Use(FeatureEventKind.GoToObject, workspace, FSharpOption<int>.Some(0));
    FeatureTelemetry.Ping();
    // A successful collection schedules the next one ten minutes later.
    Assert.Equal(TimeSpan.FromMinutes(10), Collect(collector).Value);

    var collection = Assert.Single(Posted("create"));
    Assert.Equal("machine-of-ann", collection.GetProperty("source").GetProperty("machine-code").GetString());
    Assert.Equal(FeatureTelemetry.ProcessId.ToString(), collection.GetProperty("source").GetProperty("process").GetString());
    var events = collection.GetProperty("events").EnumerateArray().ToList();
    // Events keep their trigger order, and the ping travels in the same collection as the feature
    // event.
    Assert.Equal(new[] { "GoToObject", "Ping" }, events.Select(e => e.GetProperty("name").GetString()));
    // The workspace is sent as the first eight characters of the pseudonymized description of its
    // source, never as the raw path.
    Assert.Equal(Pseudonymizer.transformFull("Directory /home/ann/app")[..8], events[0].GetProperty("workspace").GetString());
    Assert.Equal("{\"id\":\"50100\",\"type\":\"Codeunit\"}", events[0].GetProperty("object").GetRawText());

    context.IsTelemetryAllowed = false;
    Use(FeatureEventKind.SourceView, workspace);
    Collect(collector);
    // Once consent is withdrawn, collecting posts nothing more, so the count stays at the one
    // earlier collection.
    Assert.Single(Posted("create"));
  }

  [Fact]
  public async Task AServerAnswerThatDisablesTelemetryStopsFurtherPosts()
  {
    var context = new AppTelemetryContext();
    await using var collector = FeatureTelemetryCollector.New(context, new LogCapture().Logger);
    fixture.Site.TelemetryEnabled = false;
    Use(FeatureEventKind.Outline);
    // When the site disables telemetry, the collection returns none, and both the context and the
    // collector record the refusal.
    Assert.Null(Collect(collector));
    Assert.True(context.DisabledByServer);
    Assert.True(collector.IsDisabledByServer);

    fixture.Site.TelemetryEnabled = true;
    Use(FeatureEventKind.Outline);
    Collect(collector);
    // Turning the site back on does not resume reporting: the collector posts only a check and
    // still no collection.
    Assert.Single(Posted("check"));
    Assert.Empty(Posted("create"));
  }

  [Fact]
  public async Task ShutdownPostsTheExitEvent()
  {
    await using var collector = FeatureTelemetryCollector.New(new AppTelemetryContext(), new LogCapture().Logger);
    Use(FeatureEventKind.SendFeedback);
    // Shutdown flushes the pending event and adds an Exit event to the same final collection.
    collector.Shutdown(Timeout);
    var events = Assert.Single(Posted("create")).GetProperty("events").EnumerateArray();
    Assert.Equal(new[] { "SendFeedback", "Exit" }, events.Select(e => e.GetProperty("name").GetString()));
  }

  [Fact]
  public void FeatureMetadataListsEveryFeatureKindOnceWithItsIdAndVersionsAndFreshnessByTheProgramVersion()
  {
    var kinds = Enum.GetValues<FeatureEventKind>();
    Assert.Equal(kinds.Length, FeatureEventKindMetadata.Count);
    var programFeatureVersion = PrismEnv.FeatureVersion(PrismEnv.FullProductVersion);
    Assert.Equal(programFeatureVersion, FeatureEventKindMetadata.PrismVersion);
    foreach (var kind in kinds)
    {
      // The expected values come from the attribute on each enum field, and each must match the
      // metadata table.
      var attribute = typeof(FeatureEventKind).GetField(kind.ToString()).GetCustomAttribute<FeatureIdAttribute>();
      var feature = FeatureEventKindMetadata.find(kind);
      Assert.Equal((attribute.Id, attribute.IntroducedInVersion.Value, attribute.UpdatedInVersion), (feature.Id, feature.IntroducedInVersion, feature.UpdatedInVersion));
      Assert.Equal(kind, FeatureEventKindMetadata.tryFindFeatureKind(feature.Id).Value);
      Assert.Equal(kind, TelemetryEventKindMetadata.tryFindFeatureByTelemetry(TelemetryEventKind.NewFeature(kind)).Value);
      // Updated wins over New. For example, a feature introduced in an earlier version and updated
      // in the program's feature version is Updated. One introduced in that version with no update
      // is New, and any other feature is Unchanged.
      var expected = feature.UpdatedInVersion.IsSome && PrismEnv.FeatureVersion(feature.UpdatedInVersion.Value) == programFeatureVersion ? FeatureFreshness.Updated
        : PrismEnv.FeatureVersion(feature.IntroducedInVersion) == programFeatureVersion ? FeatureFreshness.New : FeatureFreshness.Unchanged;
      Assert.Equal(expected, feature.Freshness);
    }
    // Every kind falls into exactly one freshness bucket.
    Assert.Equal(kinds.Length, FeatureEventKindMetadata.NewCount + FeatureEventKindMetadata.UpdatedCount + FeatureEventKindMetadata.UnchangedCount);
    Assert.Equal(FeatureEventKindMetadata.NewCount + FeatureEventKindMetadata.UpdatedCount, FeatureEventKindMetadata.NewOrUpdatedCount);
    // A feature id can differ from its enum name.
    Assert.Equal("GoToDeclGroup", FeatureEventKindMetadata.find(FeatureEventKind.GoToShortcut).Id);
  }
}
