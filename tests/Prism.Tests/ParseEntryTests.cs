/*
 * Parses one AL text holding three objects, one of them broken, and checks the resulting
 * compilation unit. It keeps the module id, lists the objects by id and by name, records their
 * positions, and collects the syntax error apart from the objects. A content delegate that throws
 * turns the whole result into an Error.
 */
using Microsoft.FSharp.Collections;
using Vallavan.ALParser;
using Vallavan.ALParser.Common;
using Vallavan.FileSystem;
using Vallavan.Syntax;
using Vallavan.Workspace;

namespace Prism.Tests;

public class ParseEntryTests
{
  [Fact]
  public void ASourceFileBecomesItsCompilationUnitWithObjectsBesideItsErrors()
  {
    const string text = "codeunit 50100 \"First\"\n{\n}\n\ncodeunit 50101 Second\n{\n    procedure Broken(\n}\n\nenum 50102 Colour\n{\n    value(0; Red) { }\n}\n";
    var stamp = new FileStamp(FilePath.NewFilePath("src/Objects.al"), DateTimeOffset.UnixEpoch, null);
    var module = Guid.NewGuid();
    var source = new SourceFileInfo(stamp, module, new SourceFileContent(() => text));

    var file = AlSourceParser.parse(source, SetModule.Empty<PreprocessorSymbol>(), FSharpList<CompilerDirective>.Empty);

    Assert.Equal(module, file.ModuleId);
    Assert.Equal(CompilationUnitType.Al, file.Type);
    var info = file.compilationUnitResult.ResultValue;
    Assert.Contains(info.objects, o => o.idReference.Equals(new ObjectReference(ObjectType.Codeunit, Reference.NewId(50100))));
    Assert.Contains(info.objects, o => o.nameReference.Equals(new ObjectReference(ObjectType.Enum, Reference.NewName("Colour"))));
    // Head is the first codeunit, which starts at index 0 of the text; its stop position must lie
    // after its start.
    var first = info.objects.Head;
    Assert.Equal(0, first.startPosition.StartIndex);
    Assert.True(first.stopPosition.StartIndex > first.startPosition.StartIndex);
    var error = Assert.IsType<AlParseException>(Assert.Single(info.errors));
    Assert.Contains(error.ParseErrors, e => e.ShortMessage().StartsWith("line 8"));

    var unreadable = new SourceFileInfo(stamp, module, new SourceFileContent(() => throw new System.IO.IOException("gone")));
    Assert.True(AlSourceParser.parse(unreadable, SetModule.Empty<PreprocessorSymbol>(), FSharpList<CompilerDirective>.Empty).compilationUnitResult.IsError);
  }
}
