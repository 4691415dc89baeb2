/*
 * Describes the result of loading app props for one directory: a closed union of three error
 * cases, each wrapping the exception behind it, and a record pairing an F# Result of
 * props-or-error with that directory.
 */
namespace Vallavan.Workspace;

using System;
using System.IO;
using Basis;
using FileSystem;
using Microsoft.FSharp.Core;

[Serializable]
[RequireQualifiedAccess]
public abstract record DirectoryAppPropsError {
  /// <summary>
  /// The private constructor keeps the three nested records as the only cases.
  /// </summary>
  private DirectoryAppPropsError() { }

  public static DirectoryAppPropsError NewIOError(IOException item) => new IOError(item);

  public static DirectoryAppPropsError NewInvalidJson(JsonParseException item) => new InvalidJson(item);

  public static DirectoryAppPropsError NewInvalidPropsFile(Exception item) => new InvalidPropsFile(item);

  public bool IsIOError => this is IOError;

  public bool IsInvalidJson => this is InvalidJson;

  public bool IsInvalidPropsFile => this is InvalidPropsFile;

  /// <summary>
  /// IOError falls to the default arm, so it yields 0.
  /// </summary>
  public int Tag => this switch {
    InvalidPropsFile => 2,
    InvalidJson => 1,
    _ => 0
  };

  [Serializable]
  public sealed record IOError(IOException Item) : DirectoryAppPropsError;

  [Serializable]
  public sealed record InvalidJson(JsonParseException Item) : DirectoryAppPropsError;

  [Serializable]
  public sealed record InvalidPropsFile(Exception Item) : DirectoryAppPropsError;
}

[Serializable]
public sealed record DirectoryAppPropsFile(
  FSharpResult<DirectoryAppProps, DirectoryAppPropsError> Props,
  FilePath Directory
);
