/*
 * Wraps an ObjectType for display. It exposes the type's name, sort order and kind flags through
 * extension methods on the enum. A static cache holds exactly one shared instance per enum value;
 * it is built once in the static constructor and reached through Lookup or the named static
 * properties. Derived classes, such as the counter, can override Name, while GroupName keeps the
 * plain name.
 */
using System.Collections.Frozen;
using Vallavan.Syntax;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.Object;

public class ObjectTypeViewModel : ViewModel
{
    /// <summary>
    /// Frozen after the static constructor, so the cache is read-only from then on.
    /// </summary>
    private static readonly FrozenDictionary<ObjectType, ObjectTypeViewModel> objectTypeMap;

    static ObjectTypeViewModel()
    {
        // Fully qualified because this class's static Enum property would otherwise hide
        // System.Enum.
        objectTypeMap = System.Enum.GetValues<ObjectType>()
            .Select(objectType => new ObjectTypeViewModel { ObjectType = objectType })
            .ToFrozenDictionary(x => x.ObjectType, x => x);
    }
    
    public required ObjectType ObjectType { get; init; }

    
    /// <summary>
    /// Virtual so subclasses can change the display text; the counter uses this to pluralise.
    /// </summary>
    public virtual string Name => ObjectType.Name();
    /// <summary>
    /// Not virtual, so grouping keeps the plain type name even where Name is overridden.
    /// </summary>
    public string GroupName => ObjectType.Name();
    public int TypeSortOrder => ObjectType.SortOrder();
    public bool IsBase => ObjectType.IsBase();
    public bool IsExtensible => ObjectType.IsExtensible();
    public bool IsExtension => ObjectType.IsExtension();
    public bool IsCustomization => ObjectType.IsCustomization();

    /// <summary>
    /// Returns the same cached instance on every call, so reference equality holds. A value outside
    /// the enum throws KeyNotFoundException.
    /// </summary>
    public static ObjectTypeViewModel Lookup(ObjectType objectType) => objectTypeMap[objectType];

    
    /// <summary>
    /// Each named property below returns the cached instance for its enum value.
    /// </summary>
    public static ObjectTypeViewModel Table => objectTypeMap[ObjectType.Table];
    public static ObjectTypeViewModel TableExtension => objectTypeMap[ObjectType.TableExtension];
    public static ObjectTypeViewModel Page => objectTypeMap[ObjectType.Page];
    public static ObjectTypeViewModel PageExtension => objectTypeMap[ObjectType.PageExtension];
    public static ObjectTypeViewModel Report => objectTypeMap[ObjectType.Report];
    public static ObjectTypeViewModel ReportExtension => objectTypeMap[ObjectType.ReportExtension];
    public static ObjectTypeViewModel Codeunit => objectTypeMap[ObjectType.Codeunit];
    public static ObjectTypeViewModel XmlPort => objectTypeMap[ObjectType.XmlPort];
    public static ObjectTypeViewModel Query => objectTypeMap[ObjectType.Query];
    public static ObjectTypeViewModel ControlAddIn => objectTypeMap[ObjectType.ControlAddIn];
    public static ObjectTypeViewModel Enum => objectTypeMap[ObjectType.Enum];
    public static ObjectTypeViewModel EnumExtension => objectTypeMap[ObjectType.EnumExtension];
    public static ObjectTypeViewModel PageCustomization => objectTypeMap[ObjectType.PageCustomization];
    public static ObjectTypeViewModel Profile => objectTypeMap[ObjectType.Profile];
    public static ObjectTypeViewModel ProfileExtension => objectTypeMap[ObjectType.ProfileExtension];
    public static ObjectTypeViewModel PermissionSet => objectTypeMap[ObjectType.PermissionSet];
    public static ObjectTypeViewModel PermissionSetExtension => objectTypeMap[ObjectType.PermissionSetExtension];
    public static ObjectTypeViewModel Entitlement => objectTypeMap[ObjectType.Entitlement];
    public static ObjectTypeViewModel DotNet => objectTypeMap[ObjectType.DotNet];
    public static ObjectTypeViewModel Interface => objectTypeMap[ObjectType.Interface];

}
