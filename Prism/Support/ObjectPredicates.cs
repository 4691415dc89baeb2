/*
 * Builds two F# function objects that filter AlObjectInfo records. One keeps objects whose source
 * span covers a given character offset. The other keeps objects of a given object type whose name
 * reference resolves to a given name. Each stores its arguments in fields at construction and
 * tests them in Invoke.
 */
using Vallavan.Syntax;
using Vallavan.FileSystem;
using System;
using System.Collections.Immutable;
using Vallavan.Basis;
using System.Diagnostics;
using System.Text.Json;


namespace Support;

static class ObjectPredicates {

  [global::System.Serializable]
  internal sealed class ContainsOffsetPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Workspace.AlObjectInfo, bool> {
    public int offset;

    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal ContainsOffsetPredicate(int offset) {
      this.offset = offset;
    }

    public override bool Invoke(global::Vallavan.Workspace.AlObjectInfo o) {
      // Both bounds are inclusive: with StartIndex 10 and StopIndex 20, offsets 10 through 20
      // match, while 9 and 21 do not.
      if (o.startPosition.StartIndex<=this.offset) {
        return o.stopPosition.StopIndex >= this.offset;
      }
      else {
        return false;
      }
    }
  }

  [global::System.Serializable]
  internal sealed class NamedObjectPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Workspace.AlObjectInfo, bool> {
    public global::Vallavan.Syntax.ObjectType objType;

    public string name;

    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal NamedObjectPredicate(global::Vallavan.Syntax.ObjectType objType, string name) {
      this.objType = objType;
      this.name = name;
    }

    public override bool Invoke(global::Vallavan.Workspace.AlObjectInfo o) {
      // The type is checked first, so the name is resolved only for objects of the requested type.
      if (o.nameReference.Type==objType) {
        Microsoft.FSharp.Core.FSharpValueOption<string> x = global::Vallavan.Syntax.ReferenceExtensions.TryGetReferenceName(o.nameReference.Reference);
        global::Microsoft.FSharp.Core.FSharpValueOption<string> y = Microsoft.FSharp.Core.FSharpValueOption<string>.NewValueSome(name);
        // The name is wrapped in ValueSome, so a reference whose name cannot be resolved
        // (ValueNone) never equals it and is rejected.
        return Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer.Equals(x, y);
      }
      else {
        return false;
      }
    }
  }
}
