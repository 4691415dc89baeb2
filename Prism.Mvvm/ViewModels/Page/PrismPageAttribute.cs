
using System;
using System.Diagnostics;

namespace Vallavan.Prism.Mvvm.ViewModels.Page;
/// <summary>
/// Identifies the <see cref="PrismPageKind"/> style of a page and provides
/// a simple, declarative way to configure navigation metadata for a view model.
/// 
/// When applied, this attribute tells the <see cref="PageExtensions"/> extensions how to:
/// 
/// <list type="bullet">
///     <item>Resolve the appropriate view type.</item>
///     <item>Derive the navigation label from the view/view model name.</item>
///     <item>Assign the target page kind used during navigation.</item>
/// </list>
/// 
/// Apply this attribute to a class that derives from <see cref="PageViewModel"/>.
/// The associated view is inferred using <see cref="PageExtensions.AttributeToViewType"/>, which relies on the standard
/// {View}ViewModel naming convention.
/// 
/// The navigation item title is also inferred from the name of the view or view model.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class PrismPageAttribute(PrismPageKind kind) : Attribute {

    /// <summary>
    /// Hidden from the debugger because Kind shows the same value.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private PrismPageKind kind = kind;

    /// <summary>
    /// Fixed when the attribute is constructed and never changed.
    /// </summary>
    public PrismPageKind Kind => this.kind;

}
