/*
 * Pins down value rules from Vallavan.Syntax. ObjectType kinds have fixed names, a sort order and
 * a classification. Identifiers, namespace names and object references compare, hash and order
 * without regard to case, so they work as dictionary and set keys. Object kinds and type ids map
 * to type definitions, and generic types are detected.
 */
using System.Collections.Immutable;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Syntax;

namespace Prism.Tests;

public class ObjectTypeRulesTests
{
    [Fact]
    public void Names_are_the_AL_keywords_in_Pascal_case()
    {
        // Name gives the AL keyword, e.g. XmlPort, whereas the matching TypeId member is spelt
        // XMLport.
        Assert.Equal("Table", ObjectType.Table.Name());
        Assert.Equal("XmlPort", ObjectType.XmlPort.Name());
        Assert.Equal("PermissionSetExtension", ObjectType.PermissionSetExtension.Name());
    }

    [Fact]
    public void Sort_order_puts_each_extension_and_customization_right_after_its_base()
    {
        // Each extension kind sorts directly after its base. PageCustomization comes directly
        // after PageExtension, i.e. two after Page.
        Assert.Equal(ObjectType.Table.SortOrder() + 1, ObjectType.TableExtension.SortOrder());
        Assert.Equal(ObjectType.Page.SortOrder() + 1, ObjectType.PageExtension.SortOrder());
        Assert.Equal(ObjectType.PageExtension.SortOrder() + 1, ObjectType.PageCustomization.SortOrder());
        // Orders start at 0, and the distinct count equals the number of kinds, so no two kinds
        // share an order.
        Assert.Equal(0, System.Enum.GetValues<ObjectType>().Min(t => t.SortOrder()));
        Assert.Equal(System.Enum.GetValues<ObjectType>().Length, System.Enum.GetValues<ObjectType>().Select(t => t.SortOrder()).Distinct().Count());
    }

    [Fact]
    public void Every_kind_is_exactly_one_of_base_extension_customization_or_reference_only()
    {
        foreach (var t in System.Enum.GetValues<ObjectType>())
        {
            // Adds one per flag. Implicit and Record have none, and every other kind must have
            // exactly one.
            int flags = (t.IsBase() ? 1 : 0) + (t.IsExtension() ? 1 : 0) + (t.IsCustomization() ? 1 : 0);
            Assert.Equal(t is ObjectType.Implicit or ObjectType.Record ? 0 : 1, flags);
        }
        Assert.True(ObjectType.Codeunit.IsBase());
        Assert.True(ObjectType.EnumExtension.IsExtension());
        Assert.True(ObjectType.PageCustomization.IsCustomization());
    }

    [Fact]
    public void Extensible_kinds_are_bases_that_have_an_extension_kind()
    {
        Assert.True(ObjectType.Table.IsExtensible());
        Assert.True(ObjectType.PermissionSet.IsExtensible());
        Assert.False(ObjectType.Codeunit.IsExtensible());
        // Whatever kinds report IsExtensible, each must also be a base.
        Assert.All(System.Enum.GetValues<ObjectType>().Where(t => t.IsExtensible()), t => Assert.True(t.IsBase()));
    }
}

public class KeyEqualityAndOrderTests
{
    /// <summary>
    /// The position spans from at to at plus the name's length; the tests below show that equality
    /// ignores it.
    /// </summary>
    static Identifier Id(string name, int at = 0) => new(name, new Position(at, at + name.Length, 1, at));
    static NamespaceName Ns(params string[] segments) => new(segments.Select(s => new NamespaceNameSegment(s)).ToImmutableArray());

    [Fact]
    public void Identifiers_are_equal_regardless_of_case_and_position()
    {
        // Equal identifiers must also hash alike, or they would fail as dictionary keys.
        Assert.Equal(Id("Customer", 0), Id("CUSTOMER", 40));
        Assert.Equal(Id("Customer").GetHashCode(), Id("customer", 9).GetHashCode());
        Assert.NotEqual(Id("Customer"), Id("Vendor"));
    }

    [Fact]
    public void Identifiers_order_by_name_ignoring_case()
    {
        Assert.True(Id("apple").CompareTo(Id("Banana")) < 0);
        Assert.Equal(0, Id("X").CompareTo(Id("x")));
    }

    [Fact]
    public void Namespace_names_compare_segment_by_segment_ignoring_case()
    {
        Assert.Equal(Ns("Microsoft", "Sales"), Ns("microsoft", "SALES"));
        // A prefix sorts before its longer namespace. Otherwise the first differing segment
        // decides, so A.Z comes before B.
        Assert.True(Ns("Microsoft").CompareTo(Ns("Microsoft", "Sales")) < 0);
        Assert.True(Ns("A", "Z").CompareTo(Ns("B")) < 0);
        // The two case variants count as one element.
        var set = new HashSet<NamespaceName> { Ns("A", "B"), Ns("a", "b") };
        Assert.Single(set);
    }

    [Fact]
    public void Object_references_are_keys_by_kind_and_reference()
    {
        var byName = new ObjectReference(ObjectType.Table, Reference.NewName("Customer"));
        Assert.Equal(byName, new ObjectReference(ObjectType.Table, Reference.NewName("CUSTOMER")));
        Assert.NotEqual(byName, new ObjectReference(ObjectType.Page, Reference.NewName("Customer")));
        // A name reference never equals an id reference, even for the same kind.
        Assert.NotEqual(byName, new ObjectReference(ObjectType.Table, Reference.NewId(18)));
        var map = new Dictionary<ObjectReference, int> { [byName] = 1 };
        Assert.True(map.ContainsKey(new ObjectReference(ObjectType.Table, Reference.NewName("customer"))));
    }

    [Fact]
    public void Object_references_order_by_kind_then_reference()
    {
        var refs = new[]
        {
            new ObjectReference(ObjectType.Page, Reference.NewId(1)),
            new ObjectReference(ObjectType.Table, Reference.NewName("B")),
            new ObjectReference(ObjectType.Table, Reference.NewName("a")),
            new ObjectReference(ObjectType.Table, Reference.NewId(5)),
        };
        // Table sorts before Page. Within Table the id reference 5 comes first, then the names
        // without regard to case: a, then B. So sorted[1] equals the name "A", and the Page
        // reference ends up last.
        var sorted = refs.OrderBy(r => r).ToArray();
        Assert.Equal(new ObjectReference(ObjectType.Table, Reference.NewId(5)), sorted[0]);
        Assert.Equal(new ObjectReference(ObjectType.Table, Reference.NewName("A")), sorted[1]);
        Assert.Equal(ObjectType.Page, sorted[3].Type);
    }

    [Fact]
    public void Qualified_and_qualifiable_references_are_keys()
    {
        var module = Guid.NewGuid();
        var r = new ObjectReference(ObjectType.Codeunit, Reference.NewId(50100));
        Assert.Equal(new QualifiedObjectReference(module, r), new QualifiedObjectReference(module, new ObjectReference(ObjectType.Codeunit, Reference.NewId(50100))));
        Assert.NotEqual(new QualifiedObjectReference(module, r), new QualifiedObjectReference(Guid.NewGuid(), r));
        Assert.Equal(new QualifiableObjectReference(Ns("My", "App"), r), new QualifiableObjectReference(Ns("my", "app"), r));
        // A default namespace does not match a given one.
        Assert.NotEqual(new QualifiableObjectReference(default, r), new QualifiableObjectReference(Ns("My"), r));
    }
}

public class TypeMappingTests
{
    /// <summary>
    /// Empty position list used wherever a type definition needs positions.
    /// </summary>
    static readonly ImmutableArray<Position> None = ImmutableArray<Position>.Empty;

    [Fact]
    public void Object_kinds_map_to_the_type_of_their_variables()
    {
        // Table maps to the Record type. Extension and permission set kinds return None.
        Assert.Equal(TypeId.Record, Extensions.ToTypeId(ObjectType.Table).Value);
        Assert.Equal(TypeId.XMLport, Extensions.ToTypeId(ObjectType.XmlPort).Value);
        Assert.Equal(TypeId.Codeunit, Extensions.ToTypeId(ObjectType.Codeunit).Value);
        Assert.True(Extensions.ToTypeId(ObjectType.TableExtension).IsNone);
        Assert.True(Extensions.ToTypeId(ObjectType.PermissionSet).IsNone);
    }

    [Fact]
    public void Simple_type_ids_map_to_their_type_definition()
    {
        Assert.Equal(TypeDefinition.NewTypeInteger(None), Extensions.ToTypeDefinition(TypeId.Integer).Value);
        Assert.True(Extensions.ToTypeDefinition(TypeId.JsonObject).Value.IsTypeJsonObject);
        Assert.True(Extensions.ToTypeDefinition(TypeId.RequestPage).Value.IsTypeRequestPage);
        // TypeAny is a single shared instance, so the mapping returns that very object.
        Assert.Same(TypeDefinition.TypeAny, Extensions.ToTypeDefinition(TypeId.Any).Value);
    }

    [Fact]
    public void Object_and_parameterised_type_ids_have_no_type_definition_without_their_arguments()
    {
        // Ids whose type needs an object, a length, an element type or a generic name return None.
        Assert.True(Extensions.ToTypeDefinition(TypeId.Record).IsNone);
        Assert.True(Extensions.ToTypeDefinition(TypeId.Codeunit).IsNone);
        Assert.True(Extensions.ToTypeDefinition(TypeId.Text).IsNone);
        Assert.True(Extensions.ToTypeDefinition(TypeId.List).IsNone);
        Assert.True(Extensions.ToTypeDefinition(TypeId.Generic).IsNone);
    }

    [Fact]
    public void Generic_types_are_found_through_lists_dictionaries_and_arrays()
    {
        // IsGeneric looks through a list's element, a dictionary's value and an array's element
        // type. A plain Integer list or a Record is not generic.
        var t = TypeDefinition.NewTypeGeneric(new Identifier("T", default));
        var integer = TypeDefinition.NewTypeInteger(None);
        Assert.True(Extensions.IsGeneric(t));
        Assert.True(Extensions.IsGeneric(TypeDefinition.NewTypeList(t, None)));
        Assert.True(Extensions.IsGeneric(TypeDefinition.NewTypeDictionary(integer, t, None)));
        Assert.True(Extensions.IsGeneric(TypeDefinition.NewTypeArray(ListModule.OfSeq(new[] { 10 }), t, None)));
        Assert.False(Extensions.IsGeneric(TypeDefinition.NewTypeList(integer, None)));
        Assert.False(Extensions.IsGeneric(TypeDefinition.NewTypeRecord(new ObjectReference(ObjectType.Table, Reference.NewName("Customer")), None)));
    }
}
