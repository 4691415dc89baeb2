/*
 * Defines twenty-five style cases, running from Module through DotNetType, with Unresolved as the
 * last case.
 */
using System.Windows;
using System.Windows.Controls;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.Object;

public enum HeaderVisualStyle
{
    /// <summary>
    /// Values are implicit, counting from zero in declaration order, so inserting or reordering
    /// cases shifts each later integer.
    /// </summary>
    Module,
    CompilationUnit,
    Object,
    Uncategorized,
    FieldLike,
    FieldGroup,
    Property,
    DataItem,
    XmlPortTextNode,
    PageControl,
    PageAction,
    PageView,
    Procedure,
    Trigger,
    TriggerEvent,
    Field,
    Key,
    Event,
    RequestPage,
    EnumValue,
    ReportLayout,
    ReportLabel,
    DotNetAssembly,
    DotNetType,
    Unresolved
}
