/*
 * A per-type counter whose display name switches between singular and plural with the count. It
 * re-announces its derived properties when the count moves to or from zero.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Vallavan.Syntax;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.Object;

public sealed partial class ObjectTypeCountViewModel : ObjectTypeViewModel
{
    [ObservableProperty]
    public partial int Count { get; set; }
    
    public bool HasCount => Count > 0;

    /// <summary>
    /// Uses the singular base name only when Count is exactly 1; zero and larger counts use the
    /// plural, so 0 gives "Tables". An enum value missing from the switch throws when Count is not
    /// 1.
    /// </summary>
    public override string Name => Count == 1
        ? base.Name
        : ObjectType switch
        {
            ObjectType.Table => "Tables",
            ObjectType.TableExtension => "TableExtensions",
            ObjectType.Page => "Pages",
            ObjectType.PageExtension => "PageExtensions",
            ObjectType.Report => "Reports",
            ObjectType.ReportExtension => "ReportExtensions",
            ObjectType.Codeunit => "Codeunits",
            ObjectType.XmlPort => "XmlPorts",
            ObjectType.Query => "Queries",
            ObjectType.ControlAddIn => "ControlAddIns",
            ObjectType.Enum => "Enums",
            ObjectType.EnumExtension => "EnumExtensions",
            ObjectType.PageCustomization => "PageCustomizations",
            ObjectType.Profile => "Profiles",
            ObjectType.ProfileExtension => "ProfileExtensions",
            ObjectType.PermissionSet => "PermissionSets",
            ObjectType.PermissionSetExtension => "PermissionSetExtensions",
            ObjectType.Entitlement => "Entitlements",
            ObjectType.DotNet => "DotNet",
            ObjectType.Interface => "Interfaces",
            _ => throw new ArgumentOutOfRangeException()
        };

    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "InconsistentNaming")]
    partial void OnCountChanged(int oldValue, int newValue)
    {
        // HasCount can only flip when one side is zero, for example 0→3 or 2→0. HasCount and Name
        // are re-announced only on those changes.
        if (oldValue == 0 || newValue == 0)
        {
            OnPropertyChanged(nameof(HasCount));
            OnPropertyChanged(nameof(Name));
        }
    }
}
