/*
 * Models a workspace agent's lifecycle as three singleton states, Initial, Started and Stopped,
 * carrying the tags 0, 1 and 2. Equality, hashing and ordering all read only that tag, so the
 * states order as Initial < Started < Stopped. CanProcess links the current state to message tags
 * and decides which messages may be handled at each stage, and IsTerminal marks Stopped as the
 * end. The debugger display and ToString both render the case through F# structured formatting.
 */
namespace Vallavan.Workspace;

[System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
[System.Serializable]
[Microsoft.FSharp.Core.RequireQualifiedAccessAttribute]
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
[Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.SumType | Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
internal sealed class WorkspaceAgentState : System.IEquatable<WorkspaceAgentState>, System.Collections.IStructuralEquatable, System.IComparable<WorkspaceAgentState>, System.IComparable, System.Collections.IStructuralComparable
{
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly int _tag;

  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly WorkspaceAgentState _unique_Initial = new WorkspaceAgentState(0);

  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly WorkspaceAgentState _unique_Started = new WorkspaceAgentState(1);

  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly WorkspaceAgentState _unique_Stopped = new WorkspaceAgentState(2);

  [System.Diagnostics.DebuggerNonUserCodeAttribute]
  [System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
    System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields |
    System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields |
    System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes |
    System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes |
    System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties |
    System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
    typeof(WorkspaceAgentState))]
  internal WorkspaceAgentState(int _tag)
  {
    this._tag = _tag;
  }

  [System.Diagnostics.DebuggerNonUserCodeAttribute]
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static WorkspaceAgentState Initial
  {
    [System.Diagnostics.DebuggerNonUserCodeAttribute]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
    get
    {
      return _unique_Initial;
    }
  }

  [System.Diagnostics.DebuggerNonUserCodeAttribute]
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal bool IsInitial
  {
    [System.Diagnostics.DebuggerNonUserCodeAttribute]
    get
    {
      return Tag == 0;
    }
  }

  [System.Diagnostics.DebuggerNonUserCodeAttribute]
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static WorkspaceAgentState Started
  {
    [System.Diagnostics.DebuggerNonUserCodeAttribute]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
    get
    {
      return _unique_Started;
    }
  }

  [System.Diagnostics.DebuggerNonUserCodeAttribute]
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal bool IsStarted
  {
    [System.Diagnostics.DebuggerNonUserCodeAttribute]
    get
    {
      return Tag == 1;
    }
  }

  [System.Diagnostics.DebuggerNonUserCodeAttribute]
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static WorkspaceAgentState Stopped
  {
    [System.Diagnostics.DebuggerNonUserCodeAttribute]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
    get
    {
      return _unique_Stopped;
    }
  }

  [System.Diagnostics.DebuggerNonUserCodeAttribute]
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal bool IsStopped
  {
    [System.Diagnostics.DebuggerNonUserCodeAttribute]
    get
    {
      return Tag == 2;
    }
  }

  [System.Diagnostics.DebuggerNonUserCodeAttribute]
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal int Tag
  {
    [System.Diagnostics.DebuggerNonUserCodeAttribute]
    get
    {
      return this._tag;
    }
  }

  [System.Runtime.CompilerServices.SpecialName]
  [System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal object __DebugDisplay()
  {
    // Called by the DebuggerDisplay attribute on the class, so the debugger shows the formatted
    // case instead of the type name.
    return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<WorkspaceAgentState, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<WorkspaceAgentState, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
  }

  public override string ToString()
  {
    // Uses the same structured %+A formatting, so a state prints as its case name, such as
    // Started.
    return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<WorkspaceAgentState, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<WorkspaceAgentState, string>, Microsoft.FSharp.Core.Unit, string, string, WorkspaceAgentState>("%+A")).Invoke(this);
  }

  public int CompareTo(WorkspaceAgentState obj)
  {
    if (this != null)
    {
      if (obj != null)
      {
        int num2 = obj._tag;

        // The tag difference gives the order: Started against Initial yields 1 - 0 = 1, and
        // Initial against Stopped yields 0 - 2 = -2.
        return this._tag == num2 ? 0 : this._tag - num2;
      }

      // A non-null state sorts after null.
      return 1;
    }

    if (obj != null)
      return -1;

    return 0;
  }

  public int CompareTo(object obj)
  {
    // The cast throws InvalidCastException when obj is of another type, so a mismatch raises an
    // error rather than giving a result.
    return this.CompareTo((WorkspaceAgentState)obj);
  }

  public int CompareTo(object obj, System.Collections.IComparer comp)
  {
    // The comparer argument is ignored; ordering is by tag, as in the typed overload.
    WorkspaceAgentState obj2 = (WorkspaceAgentState)obj;

    if (this != null)
    {
      if (obj2 != null)
      {
        int num2 = obj2._tag;

        return this._tag == num2 ? 0 : this._tag - num2;
      }

      return 1;
    }

    if (obj2 != null)
      return -1;

    return 0;
  }

  public int GetHashCode(System.Collections.IEqualityComparer comp)
  {
    // The hash is the tag itself, so equal states get equal hashes and the three cases hash to 0,
    // 1 and 2.
    if (this != null)
      return this._tag;

    return 0;
  }

  public sealed override int GetHashCode()
  {
    // Routes through the comparer overload, which ignores the comparer and returns the tag.
    return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
  }

  internal bool Equals(WorkspaceAgentState obj, System.Collections.IEqualityComparer comp)
  {
    if (this != null)
    {
      if (obj != null)
      {
        int num2 = obj._tag;

        return this._tag == num2;
      }

      return false;
    }

    return obj == null;
  }

  public bool Equals(object obj, System.Collections.IEqualityComparer comp)
  {
    WorkspaceAgentState workspaceAgentState = obj as WorkspaceAgentState;

    // Objects of any other type, and null, count as unequal instead of raising an error.
    if (workspaceAgentState != null)
      return this.Equals(workspaceAgentState, comp);

    return false;
  }

  internal bool IsTerminal
  {
    get
    {
      // Only Stopped is terminal; Initial and Started both return false.
      WorkspaceAgentState stopped = WorkspaceAgentState.Stopped;
      System.Collections.IEqualityComparer genericEqualityComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer;

      return this.Equals(stopped, genericEqualityComparer);
    }
  }

  internal bool CanProcess(WorkspaceAgentMessage message)
  {
    // The message tag picks the rule, and the rule then checks the current state. For example, a
    // message with tag 3 is accepted in Started but refused in Initial and Stopped.
    switch (message.Tag)
    {
      case 0:
        // Tag 0 is accepted only while the state is still Initial.
        return this.Tag == 0;
      case 2:
      case 3:
      case 4:
        // Tags 2 to 4 require the Started state.
        return this.Tag == 1;
      default:
        // Every other tag, including 1, is accepted in Initial or Started and refused only once
        // the state is Stopped.
        WorkspaceAgentState stopped = WorkspaceAgentState.Stopped;
        System.Collections.IEqualityComparer genericEqualityComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer;

        return !this.Equals(stopped, genericEqualityComparer);
    }
  }

  public bool Equals(WorkspaceAgentState obj)
  {
    if (this != null)
    {
      if (obj != null)
      {
        int num2 = obj._tag;

        return this._tag == num2;
      }

      return false;
    }

    return obj == null;
  }

  public sealed override bool Equals(object obj)
  {
    WorkspaceAgentState workspaceAgentState = obj as WorkspaceAgentState;

    // As with the comparer overload, a null obj or an object of another type gives false.
    if (workspaceAgentState != null)
      return this.Equals(workspaceAgentState);

    return false;
  }
}
