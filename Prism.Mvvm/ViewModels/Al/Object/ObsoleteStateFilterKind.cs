/*
 * Two-way setting for an obsolete-state filter: accept matches or reject them.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Al.Object;

public enum ObsoleteStateFilterKind
{
    Accept,
    Reject
}
