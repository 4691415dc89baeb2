/*
 * Checks the report command's handler end to end against a workspace written to a fresh temporary
 * folder. That workspace holds an app.json, a few object files and a package C at 2.1.0.0. Each
 * test builds the workspace and redirects standard error in the constructor. It then runs the
 * handler for one report kind through Run, writing the report and a debug log into the same
 * folder. The test asserts on the exit code, the report file, the captured errors and sometimes
 * the log. Dispose then restores standard error, resets the process exit code and deletes the
 * folder.
 */
using ClosedXML.Excel;
using Serilog.Events;
using Vallavan.Prism.Reporting;
using Vallavan.PrismCmd;
using IOPath = System.IO.Path;
using File = System.IO.File;

namespace Prism.Tests;

/// The report command's handler, as the registered command calls it, on a workspace of module A (a table, its list page, two
/// codeunits and a file with a syntax error) that depends on the package C in its .alpackages folder. The graph reports start a
/// graph server, so these tests (the only ones that capture the console) run in the collection of the tests that do.
[Collection("graph server")]
public class ReportCommandTests : IDisposable
{
  /// <summary>
  /// Fixed ids, so the assertions can spell them out; they appear in app.json and in the package.
  /// </summary>
  static readonly Guid AId = new("aaaaaaaa-0000-0000-0000-000000000001"), CId = new("cccccccc-0000-0000-0000-000000000003");
  /// <summary>
  /// xUnit creates one instance per test, so every test writes to its own folder.
  /// </summary>
  readonly string folder = IOPath.Combine(IOPath.GetTempPath(), "prism-report-" + Guid.NewGuid().ToString("N"));
  /// <summary>
  /// Receives everything the handler writes to standard error.
  /// </summary>
  readonly System.IO.StringWriter error = new();
  string Workspace => IOPath.Combine(folder, "ws");

  public ReportCommandTests()
  {
    System.IO.Directory.CreateDirectory(Workspace);
    File.WriteAllText(IOPath.Combine(Workspace, "app.json"), $$"""
      { "id": "{{AId}}", "name": "A", "publisher": "Contoso", "version": "1.0.0.0",
        "dependencies": [ { "id": "{{CId}}", "name": "C", "publisher": "Contoso", "version": "2.0.0.0" } ] }
      """);
    // LookupPageId makes Box use Box List as a LookupPage.
    File.WriteAllText(IOPath.Combine(Workspace, "Box.Table.al"), "table 50100 Box { LookupPageId = \"Box List\"; fields { field(1; \"No.\"; Code[20]) { } } }");
    // The page uses Box as its SourceTable and holds a Box Mgt variable, giving one SourceTable
    // usage of Box and one Variable usage of Box Mgt.
    File.WriteAllText(IOPath.Combine(Workspace, "BoxList.Page.al"), """
      page 50101 "Box List" { SourceTable = Box; layout { area(Content) { field("No."; Rec."No.") { } } }
        var Mgt: Codeunit "Box Mgt"; }
      """);
    // The Record Box variable is Box's one Variable usage, which brings Box's total to 2.
    File.WriteAllText(IOPath.Combine(Workspace, "BoxMgt.Codeunit.al"), "codeunit 50102 \"Box Mgt\" { procedure Count(): Integer var Box: Record Box; begin exit(Box.Count()); end; }");
    // Nothing refers to this codeunit, so it is the only unreferenced workspace object.
    File.WriteAllText(IOPath.Combine(Workspace, "Orphan.Codeunit.al"), "codeunit 50103 Orphan { }");
    // The assignment has no right-hand side, which gives exactly one compilation unit with a parse
    // error.
    File.WriteAllText(IOPath.Combine(Workspace, "Broken.Codeunit.al"), "codeunit 50104 Broken { trigger OnRun() begin x := ; end; }");
    // Written to .alpackages beside app.json.
    WorkspaceAgentTests.WritePackage(folder, IOPath.Combine("ws", ".alpackages"), CId, "C", "2.1.0.0");
    // Process-wide, so it must be undone in Dispose.
    System.Console.SetError(error);
  }

  public void Dispose()
  {
    // Goes back to the real standard error with AutoFlush, so later output is not lost in a
    // buffer.
    System.Console.SetError(new System.IO.StreamWriter(System.Console.OpenStandardError()) { AutoFlush = true });
    // The handler sets the process exit code in strict mode; resetting it keeps later tests from
    // inheriting it.
    Environment.ExitCode = 0;
    System.IO.Directory.Delete(folder, true);
  }

  (int Code, string Output) Run(ReportKind kind, bool isStrict = false, string workspace = null)
  {
    // The report's default file name, placed in the temporary folder so each test can read it
    // back.
    var output = IOPath.Combine(folder, Report.defaultFileName(kind));
    // WaitAsync throws after 60 seconds instead of letting a stuck handler hang the run.
    var code = new ReportCommandHandler(kind).Invoke(workspace ?? Workspace, output, IOPath.Combine(folder, "prism.log"), LogEventLevel.Debug, isStrict)
      .WaitAsync(TimeSpan.FromSeconds(60)).GetAwaiter().GetResult();
    return (code, output);
  }

  [Fact]
  public void ParseErrorsListsTheUnitWithASyntaxErrorWithItsModuleAndMessage()
  {
    var (code, output) = Run(ReportKind.ParseErrors);

    Assert.Equal((int)PrismCmdExit.Success, code);
    var lines = File.ReadAllLines(output);
    // The header, a blank line, the file with its kind, and the owning module line.
    Assert.Equal(["1 compilation unit(s) with parse errors", "", "Broken.Codeunit.al (Al)", $"  module A by Contoso 1.0.0.0 ({AId})"], lines[..4]);
    // Exactly one more line with the position follows; the message text after it is not pinned.
    Assert.StartsWith("  line 1, column ", Assert.Single(lines[4..]));
    Assert.Contains("Broken.Codeunit.al", error.ToString());
  }

  [Fact]
  public void InStrictModeAParseErrorFailsTheReportWithItsExitCode()
  {
    // Strict mode turns the single parse error into a failure.
    var (code, output) = Run(ReportKind.ParseErrors, isStrict: true);

    Assert.Equal((int)PrismCmdExit.CompilationUnitParseError, code);
    Assert.Equal(code, Environment.ExitCode);
    // A failed strict run writes no report.
    Assert.False(File.Exists(output));
    Assert.Contains("Strict mode failure: 1 compilation unit parse error", error.ToString());
  }

  [Fact]
  public void ObjectUsagesCountEachObjectsUsagesPerDependencyType()
  {
    // Only its output file is used, to compare against the usages report.
    var (_, dependencies) = Run(ReportKind.ObjectDependencies);
    var (code, usages) = Run(ReportKind.CategorizedObjectUsages);

    Assert.Equal((int)PrismCmdExit.Success, code);
    // Both kinds produce identical text.
    Assert.Equal(File.ReadAllText(dependencies), File.ReadAllText(usages));
    var rows = File.ReadAllLines(usages).Select(l => l.Split(',')).ToList();
    // Finds the row by object name (column 3) and the column by its header. For example,
    // Count("Box", "Total") reads Box's Total cell.
    string Count(string name, string type) => rows[1..].Single(r => r[3] == name)[Array.IndexOf(rows[0], type)];
    Assert.Equal(["Module", "Object Type", "Object Id", "Object Name", "Extends"], rows[0][..5]);
    Assert.Equal(["A,Table,50100,Box", "A,Page,50101,Box List", "A,Codeunit,50102,Box Mgt", "A,Codeunit,50103,Orphan", "C,Codeunit,50200,C Box"],
      rows[1..].Select(r => string.Join(",", r[..4])));
    // Box is used as SourceTable by the page and as Variable by Box Mgt, so 1 + 1 = 2.
    Assert.Equal(("1", "1", "2"), (Count("Box", "SourceTable"), Count("Box", "Variable"), Count("Box", "Total")));
    Assert.Equal(("1", "1"), (Count("Box List", "LookupPage"), Count("Box Mgt", "Variable")));
    // C Box comes from the package and nothing uses it, yet it is listed with zero usages.
    Assert.Equal(("0", "0"), (Count("Orphan", "Total"), Count("C Box", "Total")));
  }

  [Fact]
  public void UnreferencedObjectsListsTheWorkspacesOwnObjectsThatNothingUses()
  {
    var (code, output) = Run(ReportKind.UnreferencedObjects);

    Assert.Equal((int)PrismCmdExit.Success, code);
    // Only workspace objects are listed; the unused package object C Box is not.
    Assert.Equal(["Module,Object Type,Object Id,Object Name,File", "A,Codeunit,50103,Orphan,Orphan.Codeunit.al"], File.ReadAllLines(output));
    // A trailing directory separator on the workspace path must give the same report.
    Assert.Equal(File.ReadAllLines(output), File.ReadAllLines(Run(ReportKind.UnreferencedObjects, workspace: Workspace + IOPath.DirectorySeparatorChar).Output));
  }

  [Fact]
  public void SolutionMetricsWritesAWorkbookOfTheModulesTheirObjectTypesAndObjects()
  {
    var (code, output) = Run(ReportKind.SolutionMetrics);

    Assert.Equal((int)PrismCmdExit.Success, code);
    using var workbook = new XLWorkbook(output);
    string[] Row(string sheet, int row) => workbook.Worksheet(sheet).Row(row).CellsUsed().Select(c => c.GetFormattedString()).ToArray();
    // Row 1 is the header, so row 2 is the workspace module A; its 4 matches A's four objects in
    // the Object Types sheet.
    Assert.Equal(["A", "Contoso", "1.0.0.0", AId.ToString(), "Workspace", "4", "5", "1"], Row("Modules", 2));
    Assert.Equal(["C", "Contoso", "2.1.0.0", CId.ToString(), "Package", "1", "1", "0"], Row("Modules", 3));
    Assert.Equal(["Module", "Table", "Page", "Codeunit", "Total"], Row("Object Types", 1));
    // Table 1, Page 1, Codeunit 2 (Box Mgt and Orphan); the broken codeunit is not counted.
    Assert.Equal(["A", "1", "1", "2", "4"], Row("Object Types", 2));
    // Row 6 follows the header and A's four objects. Only the file name of the last cell is
    // compared, because the full path includes the temporary folder.
    Assert.Equal(["C", "Codeunit", "50200", "C Box", "SymbolReference.json"], Row("Objects", 6)[..4].Append(IOPath.GetFileName(Row("Objects", 6)[4])));
  }

  /// A codeunit of A: Outer calls RunSecret, which calls the package procedure "C Box".Secret (marked [Scope('OnPrem')]); RunOpen
  /// calls "C Box".Open (marked [Scope('Cloud')]) and reads a name that nothing declares.
  void WriteCaller() => File.WriteAllText(IOPath.Combine(Workspace, "Caller.Codeunit.al"), """
    codeunit 50110 Caller
    {
        procedure Outer() begin RunSecret(); end;
        procedure RunSecret() var Box: Codeunit "C Box"; begin Box.Secret(); end;
        procedure RunOpen() var Box: Codeunit "C Box"; Count: Integer; begin Box.Open(); Count := Nowhere; end;
    }
    """);

  [Fact]
  public void OnPremUsagesListEachProcedureThatReachesAPackageProcedureMarkedOnPremWithItsPathAndLeaveNoGraphServerRunning()
  {
    // Adds a page whose trigger is subscribed to below, so that the OnPrem path has to cross an
    // event subscription.
    WriteCaller();
    File.WriteAllText(IOPath.Combine(Workspace, "BoxCard.Page.al"), "page 50111 \"Box Card\" { SourceTable = Box; trigger OnAfterGetCurrRecord() begin end; }");
    File.WriteAllText(IOPath.Combine(Workspace, "CardEvents.Codeunit.al"), """
      codeunit 50112 "Card Events"
      {
          [EventSubscriber(ObjectType::Page, Page::"Box Card", 'OnAfterGetCurrRecordEvent', '', false, false)]
          local procedure ShowCard() var Caller: Codeunit Caller; begin Caller.RunSecret(); end;
      }
      """);
    // RunOpen reaches only the Cloud-scoped Open, so it must not appear in the report.
    var (code, output) = Run(ReportKind.OnPremUsages);

    Assert.Equal((int)PrismCmdExit.Success, code);
    // CSV quoting doubles the embedded quotes, and each path joins its steps with " > ". The page
    // row shows the subscription step from the page trigger to ShowCard.
    Assert.Equal(["Module,Object Type,Object Id,Object Name,Procedure,OnPrem Procedure,Path",
      "A,Page,50111,Box Card,OnAfterGetCurrRecord,\"Codeunit \"\"C Box\"\".Secret\",\"Page \"\"Box Card\"\".OnAfterGetCurrRecord > Codeunit \"\"Card Events\"\".ShowCard > Codeunit Caller.RunSecret > Codeunit \"\"C Box\"\".Secret\"",
      "A,Codeunit,50110,Caller,Outer,\"Codeunit \"\"C Box\"\".Secret\",\"Codeunit Caller.Outer > Codeunit Caller.RunSecret > Codeunit \"\"C Box\"\".Secret\"",
      "A,Codeunit,50110,Caller,RunSecret,\"Codeunit \"\"C Box\"\".Secret\",\"Codeunit Caller.RunSecret > Codeunit \"\"C Box\"\".Secret\"",
      "A,Codeunit,50112,Card Events,ShowCard,\"Codeunit \"\"C Box\"\".Secret\",\"Codeunit \"\"Card Events\"\".ShowCard > Codeunit Caller.RunSecret > Codeunit \"\"C Box\"\".Secret\""], File.ReadAllLines(output));
    // The log records the graph server's process id.
    var server = System.Text.RegularExpressions.Regex.Match(File.ReadAllText(IOPath.Combine(folder, "prism.log")), @"GraphServer process started with PID=(\d+)");
    Assert.True(server.Success);
    // GetProcessById throws ArgumentException when no process has that id, which shows the server
    // has exited.
    Assert.Throws<ArgumentException>(() => System.Diagnostics.Process.GetProcessById(int.Parse(server.Groups[1].Value)));
  }

  [Fact]
  public void NameResolutionAndUnresolvedNamesSplitTheNamesOfACodeunitByWhetherADeclarationIsFound()
  {
    WriteCaller();
    var (code, resolved) = Run(ReportKind.NameResolution);
    var (_, unresolved) = Run(ReportKind.UnresolvedNames);

    Assert.Equal((int)PrismCmdExit.Success, code);
    // Strips the 24-character prefix "A,Codeunit,50110,Caller,", leaving line, column, name,
    // declaration and declaring object.
    string[] Caller(string path) => [.. File.ReadAllLines(path).Where(l => l.StartsWith("A,Codeunit,50110,Caller,")).Select(l => l[24..])];
    Assert.Equal("Module,Object Type,Object Id,Object Name,Line,Column,Name,Declaration,Declared In", File.ReadLines(resolved).First());
    Assert.Equal(["3,29,RunSecret,DataMethod RunSecret,Codeunit 50110 Caller", "4,60,Box,ValueVariable Box,Codeunit 50110 Caller",
      "4,64,Secret,DataMethod Secret,Codeunit 50200 C Box", "5,74,Box,ValueVariable Box,Codeunit 50110 Caller", "5,78,Open,DataMethod Open,Codeunit 50200 C Box",
      "5,86,Count,ValueVariable Count,Codeunit 50110 Caller"], Caller(resolved));
    // A name with no declaration has both its Declaration and Declared In columns empty.
    Assert.Equal(["5,95,Nowhere,,"], Caller(unresolved));
    // These kinds do not start a graph server.
    Assert.DoesNotContain("GraphServer process started", File.ReadAllText(IOPath.Combine(folder, "prism.log")));
  }

  [Fact]
  public void AnObjectTheGraphCannotTranslateFailsAStrictGraphReportWithItsExitCodeAndIsPrintedOtherwise()
  {
    // Removes the parse error, so the only failure left is the graph translation.
    File.Delete(IOPath.Combine(Workspace, "Broken.Codeunit.al"));
    // The Truncate call on the record is what the graph cannot translate.
    File.WriteAllText(IOPath.Combine(Workspace, "Cleanup.Codeunit.al"), "codeunit 50105 Cleanup { procedure Clear() var B: Record Box; begin B.Truncate(); end; }");

    var (strictCode, strictOutput) = Run(ReportKind.OnPremUsages, isStrict: true);
    Assert.Equal((int)PrismCmdExit.GraphTranslationError, strictCode);
    Assert.False(File.Exists(strictOutput));
    Assert.Contains("Strict mode failure: 1 graph translation error", error.ToString());
    // The same failure fails the strict UnresolvedNames report with the same exit code.
    Assert.Equal((int)PrismCmdExit.GraphTranslationError, Run(ReportKind.UnresolvedNames, isStrict: true).Code);

    // Cleared so the non-strict message is checked on its own.
    error.GetStringBuilder().Clear();
    var (code, output) = Run(ReportKind.OnPremUsages);
    Assert.Equal((int)PrismCmdExit.Success, code);
    Assert.True(File.Exists(output));
    // Without strict mode, the error is printed as a table and the report is still written.
    Assert.StartsWith("1 name resolution graph translation error:", error.ToString());
    Assert.Matches(@"\| Unexpected discriminator: Remove +\| aaaaaaaa-0000-0000-0000-000000000001 \| A +\| Contoso +\| 1\.0\.0\.0 +\| Cleanup +\| Codeunit +\|", error.ToString());
  }

  [Fact]
  public void AWorkspacePathThatDoesNotExistGivesAMessageAndAnErrorExitCode()
  {
    // A folder that was never created.
    var (code, output) = Run(ReportKind.ParseErrors, workspace: IOPath.Combine(folder, "missing"));

    Assert.Equal((int)PrismCmdExit.Error, code);
    Assert.Contains("The parse errors report failed: No workspace at", error.ToString());
    Assert.False(File.Exists(output));
  }

  [Fact]
  public async Task WithoutALicenceTheReportCommandOffersNoKind()
  {
    var help = new System.IO.StringWriter();
    var console = System.Console.Out;
    System.Console.SetOut(help);
    // Captures standard output for the help text and restores it even if Main throws.
    try { Assert.Equal(0, await Program.Main(["report", "--help"])); }
    finally { System.Console.SetOut(console); }

    Assert.Contains(" report [options]", help.ToString());
    // No kind subcommands are listed.
    Assert.DoesNotContain("Commands:", help.ToString());
    // Every report kind has its own command name.
    Assert.Equal(9, Vallavan.Basis.Reflection.getAllUnionCases<ReportKind>().Select(Report.commandName).Distinct().Count());
  }
}
