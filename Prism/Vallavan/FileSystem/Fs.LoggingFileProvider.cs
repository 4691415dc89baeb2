/*
 * Wraps another IFileProvider and writes a Serilog Verbose entry for each call it forwards,
 * recording the inner provider's Address, the arguments and, where there is one, a summary of the
 * result. Each method first checks isLoggingEnabled and the logger level; when either is off it
 * calls impl directly with no try block. When logging is on, the inner call runs first and the
 * success entry is written only after it returns. On failure the exception is logged with an error
 * message and rethrown. TryAlias always goes through WrapAlias and logs only when both switches
 * allow it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Vallavan.Basis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Serilog;
using System.Reactive.Linq;
using Serilog.Events;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace Vallavan.FileSystem;

[Serializable]
public sealed partial class LoggingFileProvider :
  IFileProvider,
  IAsyncDisposable
{
  internal readonly ILogger logger;
  internal readonly IFileProvider impl;
  internal readonly bool canDisableLogging;

  /// <summary>
  /// Not readonly and read at the start of every call, so a change takes effect from the next call
  /// without rebuilding the wrapper.
  /// </summary>
  internal bool isLoggingEnabled;

  /// <summary>
  /// Reports itself as "Logging" with the inner provider's info as its sole child; the root is read
  /// through TryGet, which logs like any other call.
  /// </summary>
  FileProviderInfo IFileProvider.Info =>
    new(
      GetType(),
      "Logging",
      ((IFileProvider)this).Address,
      ((IFileProvider)this).Comparison,
      ((IFileProvider)this).TryGet(
        FileName.NewDirectory(FilePath.NewFilePath("")))?.Value is
        FileSystemInfo.Directory g ?
        FSharpOption<DirectoryInfo>.Some(g.item) :
        default,
      default,
      FSharpList<FileProviderInfo>.Cons(
        ((IFileProvider)this.impl).Info,
        FSharpList<FileProviderInfo>.Empty));

  IObservable<FileProviderEvent> IFileProvider.Observe(
    FilePath path,
    PathRecursionDepth recursion)
  {
    // Both the flag and the logger level must allow it; otherwise control falls through to the
    // unlogged call at the end of the method.
    if (this.isLoggingEnabled &&
        logger.IsEnabled(LogEventLevel.Verbose))
    {
      IObservable<FileProviderEvent> observable;
      try
      {
        observable =
          impl.Observe(
            path,
            recursion);
        // Only creation of the observable is logged; events delivered through it later are not.
        this.logger.Verbose(
          "Observe [{address}] ({path}, {recursion}).",
          this.impl.Address,
          path.item,
          recursion);
      }
      catch (Exception e)
      {
        Exception _e;
        // Unwrapping a RuntimeWrappedException makes the log entry and the rethrow carry the inner
        // exception instead of the wrapper.
        _e =
          e is RuntimeWrappedException w ?
            ((Exception)w.WrappedException) :
            e;
        this.logger.Verbose(
          _e,
          "Observe [{address}] ({path}, {recursion}) error.",
          this.impl.Address,
          path.item,
          recursion);
        // ExceptionDispatchInfo rethrows with the original stack trace kept; the throw after it is
        // never reached but keeps the catch from falling through to the return, where the result
        // would be unassigned.
        ExceptionDispatchInfo.Capture(_e).Throw();
        throw new Exception("Unreachable code detected.");
      }
      return observable;
    }
    return
      impl.Observe(
        path,
        recursion);
  }

  IEnumerable<FileName> IFileProvider.List(
    FilePath path,
    PathRecursionDepth recursion)
  {
    if (this.isLoggingEnabled &&
        logger.IsEnabled(LogEventLevel.Verbose))
    {
      IEnumerable<FileName> filenames;
      try
      {
        filenames =
          impl.List(
            path,
            recursion);
        // Written after List returns, so it marks a successful call, not the end of enumerating
        // the names.
        this.logger.Verbose(
          "List [{address}] ({path}, {recursion}).",
          this.impl.Address,
          path.item,
          recursion);
      }
      catch (Exception e)
      {
        Exception _e;
        _e =
          e is RuntimeWrappedException w ?
            ((Exception)w.WrappedException) :
            e;
        this.logger.Verbose(
          _e,
          "List [{address}] ({path}, {recursion}) error.",
          this.impl.Address,
          path.item,
          recursion);
        ExceptionDispatchInfo.Capture(_e).Throw();
        throw new Exception("Unreachable code detected.");
      }
      return filenames;
    }
    return
      impl.List(
        path,
        recursion);
  }

  bool IFileProvider.Exists(FileName fileName)
  {
    if (this.isLoggingEnabled &&
        logger.IsEnabled(LogEventLevel.Verbose))
    {
      bool result;
      try
      {
        result =
          this.impl.Exists(
            fileName);
        // Success entries for Exists include the boolean returned by the inner provider.
        this.logger.Verbose(
          "Exists [{address}] ({fileName}) => {result}.",
          this.impl.Address,
          fileName.Format,
          result);
      }
      catch (Exception e)
      {
        Exception _e;
        _e =
          e is RuntimeWrappedException w ?
            ((Exception)w.WrappedException) :
            e;
        this.logger.Verbose(
          _e,
          "Exists [{address}] ({fileName}) error.",
          this.impl.Address,
          fileName.Format);
        ExceptionDispatchInfo.Capture(_e).Throw();
        throw new Exception("Unreachable code detected.");
      }
      return result;
    }
    return
      this.impl.Exists(
        fileName);
  }

  FSharpOption<FileSystemInfo> IFileProvider.TryGet(FileName fileName)
  {
    if (this.isLoggingEnabled &&
        logger.IsEnabled(LogEventLevel.Verbose))
    {
      FSharpOption<FileSystemInfo> result;
      try
      {
        result =
          this.impl.TryGet(
            fileName);
        // found is logged as result != null because an F# None option is represented as null.
        this.logger.Verbose(
          "TryGet [{address}] ({fileName}) => found={result}.",
          this.impl.Address,
          fileName.Format,
          result != null);
      }
      catch (Exception e)
      {
        Exception _e;
        _e =
          e is RuntimeWrappedException w ?
            ((Exception)w.WrappedException) :
            e;
        this.logger.Verbose(
          _e,
          "TryGet [{address}] ({fileName}) error.",
          this.impl.Address,
          fileName.Format);
        ExceptionDispatchInfo.Capture(_e).Throw();
        throw new Exception("Unreachable code detected.");
      }
      return result;
    }
    return
      this.impl.TryGet(
        fileName);
  }

  Stream IFileProvider.OpenRead(FileName fileName)
  {
    if (this.isLoggingEnabled &&
        logger.IsEnabled(LogEventLevel.Verbose))
    {
      Stream stream;
      try
      {
        stream =
          impl.OpenRead(fileName);
        // Position and Length are read inside the try, so an exception from either is logged and
        // rethrown as an OpenRead error.
        this.logger.Verbose(
          "OpenRead [{address}] ({fileName}) => (Position={position}; Length={length}).",
          this.impl.Address,
          fileName.Format,
          stream.Position,
          stream.Length);
      }
      catch (Exception e)
      {
        Exception _e;
        _e =
          e is RuntimeWrappedException w ?
            ((Exception)w.WrappedException) :
            e;
        this.logger.Verbose(
          _e,
          "OpenRead [{address}] ({fileName}) error.",
          this.impl.Address,
          fileName.Format);
        ExceptionDispatchInfo.Capture(_e).Throw();
        throw new Exception("Unreachable code detected.");
      }
      return stream;
    }
    return
      impl.OpenRead(fileName);
  }

  Stream IFileProvider.OpenWrite(FileName fileName)
  {
    if (this.isLoggingEnabled &&
        logger.IsEnabled(LogEventLevel.Information))
    {
      Stream stream;
      try
      {
        stream =
          impl.OpenWrite(fileName);
        // Only the position is logged for write streams.
        this.logger.Verbose(
          "OpenWrite [{address}] ({fileName}) => (Position={position}).",
          this.impl.Address,
          fileName.Format,
          stream.Position);
      }
      catch (Exception e)
      {
        Exception _e;
        _e =
          e is RuntimeWrappedException w ?
            ((Exception)w.WrappedException) :
            e;
        this.logger.Verbose(
          _e,
          "OpenWrite [{address}] ({fileName}) error.",
          this.impl.Address,
          fileName.Format);
        ExceptionDispatchInfo.Capture(_e).Throw();
        throw new Exception("Unreachable code detected.");
      }
      return stream;
    }
    return
      impl.OpenWrite(fileName);
  }

  void IFileProvider.Create(FileName fileName)
  {
    if (this.isLoggingEnabled &&
        logger.IsEnabled(LogEventLevel.Information))
    {
      try
      {
        impl.Create(fileName);
        // Written only after the inner Create returns, so a logged Create means the call
        // completed.
        this.logger.Verbose(
          "Create [{address}] ({fileName}.",
          this.impl.Address,
          fileName.Format);
      }
      catch (Exception e)
      {
        Exception _e;
        _e =
          e is RuntimeWrappedException w ?
            ((Exception)w.WrappedException) :
            e;
        this.logger.Verbose(
          _e,
          "Create [{address}] ({fileName}) error.",
          this.impl.Address,
          fileName.Format);
        ExceptionDispatchInfo.Capture(_e).Throw();
        throw new Exception("Unreachable code detected.");
      }
      return;
    }
    impl.Create(fileName);
  }

  void IFileProvider.Move(
    FileName sourceFileName,
    FilePath targetFilePath)
  {
    if (this.isLoggingEnabled &&
        logger.IsEnabled(LogEventLevel.Verbose))
    {
      try
      {
        impl.Move(
          sourceFileName,
          targetFilePath);
        // Move is logged with the source name formatted and the target as its raw path string.
        this.logger.Verbose(
          "Move [{address}] ({sourceFileName}, {targetFilePath}).",
          this.impl.Address,
          sourceFileName.Format,
          targetFilePath.item);
      }
      catch (Exception e)
      {
        Exception _e;
        _e =
          e is RuntimeWrappedException w ?
            ((Exception)w.WrappedException) :
            e;
        this.logger.Verbose(
          _e,
          "Move [{address}] ({sourceFileName}, {targetFilePath}) error.",
          this.impl.Address,
          sourceFileName.Format,
          targetFilePath.item);
        ExceptionDispatchInfo.Capture(_e).Throw();
        throw new Exception("Unreachable code detected.");
      }
      return;
    }
    impl.Move(
      sourceFileName,
      targetFilePath);
  }

  void IFileProvider.Delete(
    FileName fileName,
    PathRecursionDepth recursion)
  {
    if (this.isLoggingEnabled &&
        logger.IsEnabled(LogEventLevel.Verbose))
    {
      try
      {
        impl.Delete(
          fileName,
          recursion);
        // Delete returns nothing, so default fills the result placeholder in the message.
        this.logger.Verbose(
          "Delete [{address}] ({fileName}, {recursion}) => {result}.",
          this.impl.Address,
          fileName.Format,
          recursion,
          default);
      }
      catch (Exception e)
      {
        Exception _e;
        _e =
          e is RuntimeWrappedException w ?
            ((Exception)w.WrappedException) :
            e;
        this.logger.Verbose(
          _e,
          "Delete [{address}] ({fileName}, {recursion}) error.",
          this.impl.Address,
          fileName.Format,
          recursion);
        ExceptionDispatchInfo.Capture(_e).Throw();
        throw new Exception("Unreachable code detected.");
      }
      return;
    }
    impl.Delete(
      fileName,
      recursion);
  }

  FSharpOption<IFileProvider> IFileProvider.TryAlias(FileName fileName)
  {
    // Only the flag is checked here; the level is tested around each log call instead, so
    // WrapAlias runs inside the try whenever the flag is set, even at quieter levels.
    if (this.isLoggingEnabled)
    {
      FSharpOption<IFileProvider> option;
      try
      {
        // WrapAlias receives this wrapper, the name and null, and its result is returned unchanged
        // on both branches of the method.
        option =
          Closures.LoggingClosures.WrapAlias(
            this,
            fileName,
            null);
        if (this.logger.IsEnabled(LogEventLevel.Verbose))
        {
          // A null result is the F# None and is logged as None; otherwise the alias provider's
          // Address is logged.
          if (option is null)
          {
            this.logger.Verbose(
              "TryAlias [{address}] ({fileName}) => None.",
              this.impl.Address,
              fileName.Format);
          }
          else
          {
            var _option = option.Value;
            this.logger.Verbose(
              "TryAlias [{address}] ({fileName}) => ({alias}).",
              this.impl.Address,
              fileName.Format,
              _option.Address);
          }
        }
      }
      catch (Exception e)
      {
        Exception _e;
        _e =
          e is RuntimeWrappedException w ?
            ((Exception)w.WrappedException) :
            e;
        // Error logging is level-gated here too, because the outer check above tested only the
        // flag.
        if (this.logger.IsEnabled(LogEventLevel.Verbose))
        {
          this.logger.Verbose(
            _e,
            "TryAlias [{address}] ({fileName}) error.",
            this.impl.Address,
            fileName.Format);
        }
        ExceptionDispatchInfo.Capture(_e).Throw();
        throw new Exception("Unreachable code detected.");
      }
      return option;
    }
    return
      Closures.LoggingClosures.WrapAlias(
        this,
        fileName,
        null);
  }
}
