/*
 * Parses a minimal app.json and adds the application dependency to it. It then compares the
 * ToString text of that dependency, and of two workspace file types, with their printed F# forms.
 */
using System.Text.Json;
using Vallavan.FileSystem;
using Vallavan.Workspace;

namespace Prism.Tests;

/// Decompiled F# records and unions print through F#'s %+A printer as F# prints them, their nested values included.
public class PrintingTests
{
    [Fact]
    public void RecordsAndUnionsPrintAsFSharpPrintsThem()
    {
        using var app = JsonDocument.Parse("""{ "id": "11111111-2222-3333-4444-555555555555", "name": "Sales", "publisher": "Contoso", "version": "1.0.0.0", "platform": "24.0.0.0" }""");
        var module = ModuleExtensions.WithApplicationDependency(AppJsonParser.parse(app.RootElement, null));
        Assert.Equal("""
            { Id = 8874ed3a-0643-4247-9ced-7a7002f7135d
              Name = "System"
              Publisher = "Microsoft"
              Version = null
              MinVersion = "24.0.0.0"
              CompatibilityId = null
              Magic = Some System }
            """, Assert.Single(module.Dependencies).ToString(), ignoreLineEndingDifferences: true);

        // A .Table.al path maps to the CompilationUnit case with type Al, and app.json maps to the
        // Module case.
        var unit = WorkspaceFileExtensions.TryGetWorkspaceFileType(FilePath.New("src", "Box.Table.al"), PathComparison.CaseSensitive).Item;
        Assert.Equal("CompilationUnit Al", unit.ToString());
        Assert.Equal("Module", WorkspaceFileExtensions.TryGetWorkspaceFileType(FilePath.New("app.json"), PathComparison.CaseSensitive).Item.ToString());
    }
}
