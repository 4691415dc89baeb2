/*
 * Represents outline node kinds as bits of one UInt128: each named kind is the single bit whose
 * position is its OutlineNodeTypeIndex value, and any combination of kinds, scope or positioning
 * markers and flags such as Disabled is the bitwise OR of those bits. Static field initializers
 * run in textual order, so the one-bit fields are built first and the unions such as ObjectSet and
 * AbstractSet are then ORed from them. The static constructor runs after all of them and fills the
 * parallel Names and Types tables from the enum. Query properties test bits with Has, which needs
 * every bit, or Any, which needs one shared bit, while factory methods map syntax group kinds,
 * procedure scopes and positionings onto bits. ToString lists every named bit present, while
 * ToPrettyString picks a single label by a fixed priority order.
 */
using System.Collections.Immutable;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Cysharp.Text;

using Vallavan.Syntax;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.Outline;

// UInt128 used to make the number of possible node types open-ended.
// UInt128 used over BitVector64 or BitVector128 for convenience of calling AsX methods and doing bit shifts.
public readonly struct OutlineNodeTypes : IEquatable<OutlineNodeTypes>
{

    /// <summary>
    /// Names[i] is the enum member name of the bit in Types[i]. Both are filled in the static
    /// constructor, which runs after every field initializer, so no field initializer may read
    /// them.
    /// </summary>
    public static readonly ImmutableArray<string> Names;
    /// <summary>
    /// Holds one single-bit value per OutlineNodeTypeIndex member, in the order Enum.GetValues
    /// returns them, which is sorted by the members' underlying values; AppendCommaSeparatedValues
    /// walks it to name the bits of a value.
    /// </summary>
    public static readonly ImmutableArray<OutlineNodeTypes> Types;

    /// <summary>
    /// Takes a raw 128-bit pattern with any number of bits set; the operators, Set, Clear, Toggle,
    /// NoneSet and AllSet use it to build combinations that no single index can express.
    /// </summary>
    private OutlineNodeTypes(UInt128 value) => Value = value;

    // UInt128s are not valid attribute parameters. :(
    // So these types all paste in the values.
    /// <remarks>Do not use with the unset value.</remarks>
    public OutlineNodeTypes(OutlineNodeTypeIndex index) : this(UInt128.One << (int) index) {}

    /// <summary>
    /// Each of these fields holds exactly one bit, at the position of the matching
    /// OutlineNodeTypeIndex member; an index of 5, for example, gives 1 &lt;&lt; 5, which is 32. An
    /// index must be below 128 to get a bit of its own. These fields must stay above the sets that
    /// combine them, because a set read before its parts would OR in default zeros.
    /// </summary>
    public static readonly OutlineNodeTypes TableObject                 = new(OutlineNodeTypeIndex.TableObject);
    public static readonly OutlineNodeTypes TableExtensionObject        = new(OutlineNodeTypeIndex.TableExtensionObject);
    public static readonly OutlineNodeTypes PageObject                  = new(OutlineNodeTypeIndex.PageObject);
    public static readonly OutlineNodeTypes PageExtensionObject         = new(OutlineNodeTypeIndex.PageExtensionObject);
    public static readonly OutlineNodeTypes PageCustomizationObject     = new(OutlineNodeTypeIndex.PageCustomizationObject);
    public static readonly OutlineNodeTypes EnumObject                  = new(OutlineNodeTypeIndex.EnumObject);
    public static readonly OutlineNodeTypes EnumExtensionObject         = new(OutlineNodeTypeIndex.EnumExtensionObject);
    public static readonly OutlineNodeTypes CodeunitObject              = new(OutlineNodeTypeIndex.CodeunitObject);
    public static readonly OutlineNodeTypes InterfaceObject             = new(OutlineNodeTypeIndex.InterfaceObject);
    public static readonly OutlineNodeTypes QueryObject                 = new(OutlineNodeTypeIndex.QueryObject);
    public static readonly OutlineNodeTypes ReportObject                = new(OutlineNodeTypeIndex.ReportObject);
    public static readonly OutlineNodeTypes ReportExtensionObject       = new(OutlineNodeTypeIndex.ReportExtensionObject);
    public static readonly OutlineNodeTypes XmlPortObject               = new(OutlineNodeTypeIndex.XmlPortObject);
    public static readonly OutlineNodeTypes ControlAddInObject          = new(OutlineNodeTypeIndex.ControlAddInObject);
    public static readonly OutlineNodeTypes DotNetObject                = new(OutlineNodeTypeIndex.DotNetObject);
    public static readonly OutlineNodeTypes ProfileObject               = new(OutlineNodeTypeIndex.ProfileObject);
    public static readonly OutlineNodeTypes ProfileExtensionObject      = new(OutlineNodeTypeIndex.ProfileExtensionObject);
    public static readonly OutlineNodeTypes PermissionSetObject         = new(OutlineNodeTypeIndex.PermissionSetObject);
    public static readonly OutlineNodeTypes PermissionSetExtensionObject = new(OutlineNodeTypeIndex.PermissionSetExtensionObject);
    public static readonly OutlineNodeTypes EntitlementObject           = new(OutlineNodeTypeIndex.EntitlementObject);
    public static readonly OutlineNodeTypes Type                        = new(OutlineNodeTypeIndex.Type);
    /// <summary>
    /// The four scope bits and the four positioning bits below are markers that sit beside a kind
    /// rather than kinds of their own; ToPrettyString reads the scope bits from a Procedure value.
    /// </summary>
    public static readonly OutlineNodeTypes ScopeGlobal                 = new(OutlineNodeTypeIndex.ScopeGlobal);
    public static readonly OutlineNodeTypes ScopeLocal                  = new(OutlineNodeTypeIndex.ScopeLocal);
    public static readonly OutlineNodeTypes ScopeProtected              = new(OutlineNodeTypeIndex.ScopeProtected);
    public static readonly OutlineNodeTypes ScopeInternal               = new(OutlineNodeTypeIndex.ScopeInternal);
    /// <summary>
    /// PositioningText reads these four bits and the AddControlsTo family writes one of them next
    /// to a change kind.
    /// </summary>
    public static readonly OutlineNodeTypes PositioningBefore           = new(OutlineNodeTypeIndex.PositioningBefore);
    public static readonly OutlineNodeTypes PositioningAfter            = new(OutlineNodeTypeIndex.PositioningAfter);
    public static readonly OutlineNodeTypes PositioningFirst            = new(OutlineNodeTypeIndex.PositioningFirst);
    public static readonly OutlineNodeTypes PositioningLast             = new(OutlineNodeTypeIndex.PositioningLast);
    public static readonly OutlineNodeTypes RequestPage                 = new(OutlineNodeTypeIndex.RequestPage);
    public static readonly OutlineNodeTypes TextConstant                = new(OutlineNodeTypeIndex.TextConstant);
    public static readonly OutlineNodeTypes Enum                        = new(OutlineNodeTypeIndex.Enum);
    public static readonly OutlineNodeTypes EnumExtension               = new(OutlineNodeTypeIndex.EnumExtension);
    public static readonly OutlineNodeTypes EnumValue                   = new(OutlineNodeTypeIndex.EnumValue);
    public static readonly OutlineNodeTypes OptionValue                 = new(OutlineNodeTypeIndex.OptionValue);
    public static readonly OutlineNodeTypes DotNetAssembly              = new(OutlineNodeTypeIndex.DotNetAssembly);
    public static readonly OutlineNodeTypes DotNetType                  = new(OutlineNodeTypeIndex.DotNetType);
    public static readonly OutlineNodeTypes TableField                  = new(OutlineNodeTypeIndex.TableField);
    public static readonly OutlineNodeTypes TableFieldModification      = new(OutlineNodeTypeIndex.TableFieldModification);
    public static readonly OutlineNodeTypes TableFieldGroup             = new(OutlineNodeTypeIndex.TableFieldGroup);
    public static readonly OutlineNodeTypes TableFieldGroupModification = new(OutlineNodeTypeIndex.TableFieldGroupModification);
    public static readonly OutlineNodeTypes TableKey                    = new(OutlineNodeTypeIndex.TableKey);
    public static readonly OutlineNodeTypes Procedure                   = new(OutlineNodeTypeIndex.Procedure);
    public static readonly OutlineNodeTypes EventPublisher              = new(OutlineNodeTypeIndex.EventPublisher);
    public static readonly OutlineNodeTypes EventSubscriber             = new(OutlineNodeTypeIndex.EventSubscriber);
    /// <summary>
    /// Module is part of AbstractSet while CompilationUnit is not, so Concretized keeps only the
    /// latter.
    /// </summary>
    public static readonly OutlineNodeTypes Module                      = new(OutlineNodeTypeIndex.Module);
    public static readonly OutlineNodeTypes CompilationUnit             = new(OutlineNodeTypeIndex.CompilationUnit);
    public static readonly OutlineNodeTypes PageView                    = new(OutlineNodeTypeIndex.PageView);
    public static readonly OutlineNodeTypes PageViewChange              = new(OutlineNodeTypeIndex.PageViewChange);
    public static readonly OutlineNodeTypes AddViews                    = new(OutlineNodeTypeIndex.AddViews);
    public static readonly OutlineNodeTypes ModifyView                  = new(OutlineNodeTypeIndex.ModifyView);
    public static readonly OutlineNodeTypes MoveViews                   = new(OutlineNodeTypeIndex.MoveViews);
    public static readonly OutlineNodeTypes Parameter                   = new(OutlineNodeTypeIndex.Parameter);
    public static readonly OutlineNodeTypes Property                    = new(OutlineNodeTypeIndex.Property);
    public static readonly OutlineNodeTypes TableRelation               = new(OutlineNodeTypeIndex.TableRelation);
    public static readonly OutlineNodeTypes Annotation                  = new(OutlineNodeTypeIndex.Annotation);
    public static readonly OutlineNodeTypes PageControlGroup            = new(OutlineNodeTypeIndex.PageControlGroup);
    public static readonly OutlineNodeTypes CueGroup                    = new(OutlineNodeTypeIndex.CueGroup);
    public static readonly OutlineNodeTypes Fixed                       = new(OutlineNodeTypeIndex.Fixed);
    public static readonly OutlineNodeTypes Grid                        = new(OutlineNodeTypeIndex.Grid);
    public static readonly OutlineNodeTypes Group                       = new(OutlineNodeTypeIndex.Group);
    public static readonly OutlineNodeTypes Repeater                    = new(OutlineNodeTypeIndex.Repeater);
    public static readonly OutlineNodeTypes PageControlArea             = new(OutlineNodeTypeIndex.PageControlArea);
    public static readonly OutlineNodeTypes PageLabel                   = new(OutlineNodeTypeIndex.PageLabel);
    public static readonly OutlineNodeTypes PagePart                    = new(OutlineNodeTypeIndex.PagePart);
    public static readonly OutlineNodeTypes PageField                   = new(OutlineNodeTypeIndex.PageField);
    public static readonly OutlineNodeTypes PageChartPart               = new(OutlineNodeTypeIndex.PageChartPart);
    public static readonly OutlineNodeTypes PageSystemPart              = new(OutlineNodeTypeIndex.PageSystemPart);
    public static readonly OutlineNodeTypes PageUserControl             = new(OutlineNodeTypeIndex.PageUserControl);
    public static readonly OutlineNodeTypes PageControlChange           = new(OutlineNodeTypeIndex.PageControlChange);
    public static readonly OutlineNodeTypes AddControls                 = new(OutlineNodeTypeIndex.AddControls);
    public static readonly OutlineNodeTypes ModifyControl               = new(OutlineNodeTypeIndex.ModifyControl);
    public static readonly OutlineNodeTypes MoveControls                = new(OutlineNodeTypeIndex.MoveControls);
    public static readonly OutlineNodeTypes PageActionArea              = new(OutlineNodeTypeIndex.PageActionArea);
    public static readonly OutlineNodeTypes PageActionGroup             = new(OutlineNodeTypeIndex.PageActionGroup);
    public static readonly OutlineNodeTypes PageAction                  = new(OutlineNodeTypeIndex.PageAction);
    public static readonly OutlineNodeTypes PageActionRef               = new(OutlineNodeTypeIndex.PageActionRef);
    public static readonly OutlineNodeTypes PageCustomAction            = new(OutlineNodeTypeIndex.PageCustomAction);
    public static readonly OutlineNodeTypes PageSystemAction            = new(OutlineNodeTypeIndex.PageSystemAction);
    public static readonly OutlineNodeTypes PageFileUploadAction        = new(OutlineNodeTypeIndex.PageFileUploadAction);
    public static readonly OutlineNodeTypes PageActionSeparator         = new(OutlineNodeTypeIndex.PageActionSeparator);
    public static readonly OutlineNodeTypes PageActionChange            = new(OutlineNodeTypeIndex.PageActionChange);
    public static readonly OutlineNodeTypes AddActions                  = new(OutlineNodeTypeIndex.AddActions);
    public static readonly OutlineNodeTypes ModifyAction                = new(OutlineNodeTypeIndex.ModifyAction);
    public static readonly OutlineNodeTypes MoveActions                 = new(OutlineNodeTypeIndex.MoveActions);
    public static readonly OutlineNodeTypes ReportDataItem              = new(OutlineNodeTypeIndex.ReportDataItem);
    public static readonly OutlineNodeTypes ReportColumn                = new(OutlineNodeTypeIndex.ReportColumn);
    public static readonly OutlineNodeTypes ReportLayout                = new(OutlineNodeTypeIndex.ReportLayout);
    public static readonly OutlineNodeTypes ReportLabel                 = new(OutlineNodeTypeIndex.ReportLabel);
    public static readonly OutlineNodeTypes ReportSection               = new(OutlineNodeTypeIndex.ReportSection);
    public static readonly OutlineNodeTypes ReportSectionControl        = new(OutlineNodeTypeIndex.ReportSectionControl);
    public static readonly OutlineNodeTypes ReportDataItemChange        = new(OutlineNodeTypeIndex.ReportDataItemChange);
    public static readonly OutlineNodeTypes ReportModifyDataItem        = new(OutlineNodeTypeIndex.ReportModifyDataItem);
    public static readonly OutlineNodeTypes ReportAddColumns            = new(OutlineNodeTypeIndex.ReportAddColumns);
    public static readonly OutlineNodeTypes ReportAddDataItems          = new(OutlineNodeTypeIndex.ReportAddDataItems);
    public static readonly OutlineNodeTypes ReportExtensionRequestPage  = new(OutlineNodeTypeIndex.ReportExtensionRequestPage);
    public static readonly OutlineNodeTypes XmlPortNode                 = new(OutlineNodeTypeIndex.XmlPortNode);
    public static readonly OutlineNodeTypes XmlPortTableElement         = new(OutlineNodeTypeIndex.XmlPortTableElement);
    public static readonly OutlineNodeTypes XmlPortFieldAttribute       = new(OutlineNodeTypeIndex.XmlPortFieldAttribute);
    public static readonly OutlineNodeTypes XmlPortTextAttribute        = new(OutlineNodeTypeIndex.XmlPortTextAttribute);
    public static readonly OutlineNodeTypes XmlPortFieldElement         = new(OutlineNodeTypeIndex.XmlPortFieldElement);
    public static readonly OutlineNodeTypes XmlPortTextElement          = new(OutlineNodeTypeIndex.XmlPortTextElement);
    public static readonly OutlineNodeTypes Variable                    = new(OutlineNodeTypeIndex.Variable);
    public static readonly OutlineNodeTypes Trigger                     = new(OutlineNodeTypeIndex.Trigger);
    public static readonly OutlineNodeTypes TriggerEvent                = new(OutlineNodeTypeIndex.TriggerEvent);
    public static readonly OutlineNodeTypes Event                       = new(OutlineNodeTypeIndex.Event);
    public static readonly OutlineNodeTypes QueryDataItem               = new(OutlineNodeTypeIndex.QueryDataItem);
    public static readonly OutlineNodeTypes QueryColumn                 = new(OutlineNodeTypeIndex.QueryColumn);
    public static readonly OutlineNodeTypes QueryFilter                 = new(OutlineNodeTypeIndex.QueryFilter);
    public static readonly OutlineNodeTypes Generic                     = new(OutlineNodeTypeIndex.Generic);
    /// <summary>
    /// Virtual, Disabled and the two obsolete bits are flags carried alongside a kind such as
    /// TableField; the IsPrimarily field properties weigh them against each other.
    /// </summary>
    public static readonly OutlineNodeTypes Virtual                     = new(OutlineNodeTypeIndex.Virtual);
    public static readonly OutlineNodeTypes Disabled                    = new(OutlineNodeTypeIndex.Disabled);
    public static readonly OutlineNodeTypes ObsoletePending             = new(OutlineNodeTypeIndex.ObsoletePending);
    public static readonly OutlineNodeTypes ObsoleteRemoved             = new(OutlineNodeTypeIndex.ObsoleteRemoved);
    public static readonly OutlineNodeTypes NamespaceDeclaration        = new(OutlineNodeTypeIndex.NamespaceDeclaration);
    public static readonly OutlineNodeTypes UsingDirective              = new(OutlineNodeTypeIndex.UsingDirective);
    /// <summary>
    /// ExtensionImport is both in AbstractSet and the one bit that AllExceptExtensionImportSet
    /// leaves out.
    /// </summary>
    public static readonly OutlineNodeTypes ExtensionImport             = new(OutlineNodeTypeIndex.ExtensionImport);
    public static readonly OutlineNodeTypes ObjectExtension             = new(OutlineNodeTypeIndex.ObjectExtension);
    public static readonly OutlineNodeTypes ObjectCustomization         = new(OutlineNodeTypeIndex.ObjectCustomization);
    public static readonly OutlineNodeTypes ImplementsInterface         = new(OutlineNodeTypeIndex.ImplementsInterface);
    public static readonly OutlineNodeTypes ExtendsObject               = new(OutlineNodeTypeIndex.ExtendsObject);
    public static readonly OutlineNodeTypes CustomizesObject            = new(OutlineNodeTypeIndex.CustomizesObject);
    public static readonly OutlineNodeTypes InterfaceImplementation     = new(OutlineNodeTypeIndex.InterfaceImplementation);
    /// <summary>
    /// Object is a general bit, separate from the object kinds unioned in ObjectSet, and it belongs
    /// to AbstractSet, so Concretized removes it.
    /// </summary>
    public static readonly OutlineNodeTypes Object                      = new(OutlineNodeTypeIndex.Object);

    /// <summary>
    /// Has no bits, so NoneSet.Any(x) is false for every x while x.Has(NoneSet) is true for every
    /// x, because x &amp; 0 equals 0.
    /// </summary>
    public static readonly OutlineNodeTypes NoneSet                      = new(UInt128.Zero);
    /// <summary>
    /// Sets all 128 bits, including positions that no OutlineNodeTypeIndex member names, so its
    /// Count is 128 whatever the enum holds.
    /// </summary>
    public static readonly OutlineNodeTypes AllSet                       = new(UInt128.MaxValue);
    /// <summary>
    /// Unions the twenty object-kind fields; IsObject tests it with Any, so a value carrying any
    /// one of them counts as an object, while the general Object bit is not included.
    /// </summary>
    public static readonly OutlineNodeTypes ObjectSet                    = TableObject | TableExtensionObject | PageObject | PageExtensionObject | PageCustomizationObject | EnumObject | EnumExtensionObject
                                                                                                                | CodeunitObject | InterfaceObject | QueryObject | ReportObject | ReportExtensionObject
                                                                                                                | XmlPortObject | ControlAddInObject | DotNetObject | ProfileObject | ProfileExtensionObject
                                                                                                                | PermissionSetObject | PermissionSetExtensionObject | EntitlementObject;
    // "Generic" is for all paired opening and closing tokens which otherwise have no meaning, currently this is only brackets.
    public static readonly OutlineNodeTypes AbstractSet                  = ExtensionImport | ObjectExtension | Generic | Virtual | Disabled | ObsoletePending | ObsoleteRemoved | EventSubscriber | EventPublisher | Object | Module ;
    /// <summary>
    /// Every bit outside AbstractSet, including unnamed high positions, because ~ flips all 128
    /// bits; Concretized applies the same mask to a single value.
    /// </summary>
    public static readonly OutlineNodeTypes ConcreteSet                  = AllSet & ~AbstractSet;
    public static readonly OutlineNodeTypes ExtensionConstructSet        = TableFieldModification | PageControlChange | PageActionChange | ReportDataItemChange | ReportExtensionRequestPage;
    /// <summary>
    /// Read by IsExtensionDeclaration; compared with ExtensionConstructSet it adds
    /// TableFieldGroupModification, AddControls and PageViewChange.
    /// </summary>
    public static readonly OutlineNodeTypes ExtensionDeclarationSet      = TableFieldModification | TableFieldGroupModification | PageControlChange | AddControls | PageActionChange | PageViewChange | ReportDataItemChange | ReportExtensionRequestPage;
    /// <summary>
    /// Every bit except ExtensionImport; like ConcreteSet it includes positions that no enum member
    /// names.
    /// </summary>
    public static readonly OutlineNodeTypes AllExceptExtensionImportSet  = AllSet & ~ExtensionImport;
    /// <summary>
    /// IsPageControlDeclaration and CollectionType test this union. The layout kinds CueGroup,
    /// Fixed, Grid, Group and Repeater are not in it, so CollectionType returns them unchanged.
    /// </summary>
    public static readonly OutlineNodeTypes PageControlDeclarationSet    = PageControlGroup | PageControlArea | PageLabel | PagePart | PageField | PageChartPart | PageSystemPart | PageUserControl;
    /// <summary>
    /// Union of action declaration kinds read by IsPageActionDeclaration and CollectionType;
    /// PageActionChange and the add, modify and move action bits lie outside it.
    /// </summary>
    public static       OutlineNodeTypes PageActionDeclarationSet        = PageActionArea | PageActionGroup | PageAction | PageActionSeparator | PageActionRef | PageCustomAction | PageSystemAction | PageFileUploadAction;
    /// <summary>
    /// IsReportDataSetChange is true for a value holding any of these four bits.
    /// </summary>
    public static readonly OutlineNodeTypes ReportDataSetChangeSet       = ReportDataItemChange | ReportModifyDataItem | ReportAddColumns | ReportAddDataItems;
    /// <summary>
    /// Groups the report, query and XmlPort data-item kinds so that IsDataItem needs a single Any
    /// test.
    /// </summary>
    public static readonly OutlineNodeTypes DataItemSet                  = ReportDataItem | QueryDataItem | XmlPortNode;
    /// <summary>
    /// IsColumn tests this pair with Any, so report and query columns answer alike.
    /// </summary>
    public static readonly OutlineNodeTypes ColumnSet                    = ReportColumn | QueryColumn;

    /// <summary>
    /// A fixed sequence of single-bit kinds whose order is independent of their bit positions, so
    /// reordering the list changes no bit. The collection expression reads fields declared above,
    /// which are already set when this initializer runs.
    /// </summary>
    public static readonly ImmutableArray<OutlineNodeTypes> DeclarationOrder = [
        ExtendsObject,
        CustomizesObject,
        ImplementsInterface,
        InterfaceImplementation,
        ObjectExtension,
        ObjectCustomization,
        NamespaceDeclaration,
        UsingDirective,
        TriggerEvent,
        Property,
        TableField,
        TableFieldModification,
        TableKey,
        TableFieldGroup,
        TableFieldGroupModification,
        ReportDataItemChange,
        PageControlArea,
        PageControlChange,
        PageAction,
        PageActionChange,
        PageView,
        PageViewChange,
        EnumValue,
        DotNetAssembly,
        ReportDataItem,
        QueryDataItem,
        XmlPortNode,
        RequestPage,
        ReportExtensionRequestPage,
        ReportLayout,
        ReportLabel,
        Trigger,
        TextConstant,
        Variable,
        Procedure,
        Event
    ];

    /// <summary>
    /// Runs once, after all static field initializers, and builds the name table and the single-bit
    /// table from the enum's members.
    /// </summary>
    static OutlineNodeTypes()
    {
        // Both lists grow in the same GetValues order, so index i in each refers to the same
        // member.
        List<string> names = [];
        List<OutlineNodeTypes> types = [];
        // System.Enum is written out in full because the static field named Enum in this struct
        // would otherwise be found first by name lookup.
        foreach (OutlineNodeTypeIndex value in System.Enum.GetValues<OutlineNodeTypeIndex>())
        {
            // The member name stored here is what ToString prints for that bit.
            names.Add(value.ToString());
            // new(value) resolves to the index constructor, so each entry is the single bit 1 <<
            // index.
            types.Add(new(value));
        }
        // AsImmutableArray wraps the array without copying it; the contents stay fixed because the
        // fresh array from ToArray has no other reference.
        Names = ImmutableCollectionsMarshal.AsImmutableArray(names.ToArray());
        Types = ImmutableCollectionsMarshal.AsImmutableArray(types.ToArray());
    }

    /// <summary>
    /// Raw bit pattern: bit i set means the kind whose OutlineNodeTypeIndex value is i is present.
    /// </summary>
    public UInt128 Value { get; }
    /// <summary>
    /// Turns the index into its one-bit value, so this is a single bit test.
    /// </summary>
    public bool Has(OutlineNodeTypeIndex index) => Has(new OutlineNodeTypes(index));
    /// <summary>
    /// True only when every bit of other is also set here: Procedure|ScopeLocal has Procedure, but
    /// Procedure alone does not have Procedure|ScopeLocal. Passing NoneSet always yields true,
    /// since 0 &amp; anything equals 0.
    /// </summary>
    public bool Has(OutlineNodeTypes other) => (Value & other.Value) == other.Value;

    /// <summary>
    /// Unlike Has, one shared bit suffices: Procedure.Any(Procedure|Variable) is true. An empty
    /// argument or an empty receiver always gives false.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool Any(OutlineNodeTypes that) => (Value  & that.Value) != 0;

    /// <summary>
    /// The struct is readonly, so Set, Clear and Toggle return a new value and leave the receiver
    /// unchanged; a caller must use the result.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public OutlineNodeTypes Set(OutlineNodeTypes x) => new(Value | x.Value);

    /// <summary>
    /// Removes every bit of x; bits of x that were already unset stay unset.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public OutlineNodeTypes Clear(OutlineNodeTypes x) => new(Value & ~x.Value);

    /// <summary>
    /// Flips each bit of x, so applying it twice with the same x gives back the original value.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public OutlineNodeTypes Toggle(OutlineNodeTypes x) => new(Value ^ x.Value);

    // BitOperations.PopCount only works on primitives.
    public int Count
    {
        // Counts set bits across all 128 positions by popcounting each 64-bit half.
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get
        {
            // In the default unchecked context this cast keeps only the low 64 bits.
            ulong lower = (ulong) Value;
            // Shifting right by 64 moves the high half into the low bits, so the same truncating
            // cast picks it up.
            ulong upper = (ulong) (Value >> 64);
            // Example: with bits 3 and 70 set, lower has one bit and upper has bit 6, so the count
            // is 2.
            return BitOperations.PopCount(lower) + BitOperations.PopCount(upper);
        }
    }

    // Implement equatability and hashability.
    public bool Equals(OutlineNodeTypes other) => Value == other.Value;
    /// <summary>
    /// Boxed comparisons go through the typed Equals, so only another OutlineNodeTypes with the
    /// same bits is equal; null or any other type gives false.
    /// </summary>
    public override bool Equals(object? obj) => obj is OutlineNodeTypes that && Equals(that);
    /// <summary>
    /// The hash follows Value, so equal values hash alike, as Equals requires for dictionary keys.
    /// </summary>
    public override int GetHashCode() => Value.GetHashCode();
    // Implement string representability.
    public void AppendCommaSeparatedValues(ref Utf8ValueStringBuilder builder)
    {
        // Starts true so that AppendListItem writes no separator before the first name; it is
        // passed by ref so each call sees the update.
        bool first = true;
        // Walks every named kind in Types order, so the output follows the enum's values, not the
        // order in which the bits were combined.
        for (int i = 0; i < Types.Length; i++)
        {
            string       name   = Names[i];
            OutlineNodeTypes value = Types[i];
            // Each Types entry is a single bit, so this asks whether that kind is present. NoneSet
            // matches nothing and produces an empty string.
            if (Has(value))
            {
                // Example: Procedure|ScopeLocal appends both member names with a comma and space
                // between them, the one with the lower enum value first.
                AppendListItem(ref builder, ref first, name.AsSpan());
            }
        }
    }
    /// <summary>
    /// Both format and formatProvider are ignored; the result is always the comma-separated name
    /// list from ToString().
    /// </summary>
    public string ToString(string? format, IFormatProvider? formatProvider) => ToString();
    public override string ToString()
    {
        // The ZString UTF-8 builder is a struct, which is why it is passed by ref below: a copy
        // would receive the appends and this local would stay empty.
        var builder = ZString.CreateUtf8StringBuilder();
        try
        {
            AppendCommaSeparatedValues(ref builder);
            // Builds the string from the written bytes before the finally block releases the
            // builder.
            return builder.ToString();
        }
        finally
        {
            // Runs whether appending succeeded or threw, so the builder's buffer is released in
            // both cases.
            builder.Dispose();
        }
    }

    // Bitwise operator overloading.
    public static OutlineNodeTypes operator |(OutlineNodeTypes a, OutlineNodeTypes b) => new(a.Value | b.Value);
    /// <summary>
    /// Intersection keeps only the bits present in both; ConcreteSet and Concretized use it with a
    /// complemented mask.
    /// </summary>
    public static OutlineNodeTypes operator &(OutlineNodeTypes a, OutlineNodeTypes b) => new(a.Value & b.Value);
    /// <summary>
    /// Symmetric difference, the operator form of Toggle.
    /// </summary>
    public static OutlineNodeTypes operator ^(OutlineNodeTypes a, OutlineNodeTypes b) => new(a.Value ^ b.Value);
    /// <summary>
    /// Flips all 128 bits, so ~X also turns on positions that no enum member names, and the Count
    /// of such a value includes them.
    /// </summary>
    public static OutlineNodeTypes operator ~(OutlineNodeTypes a) => new(~a.Value);

    // Convenient casting down to UInt128 when needed.
    public static implicit operator UInt128(OutlineNodeTypes f) => f.Value;

    /// <summary>
    /// Like most properties below, these test one bit with Has, so they stay true when other bits
    /// are also set.
    /// </summary>
    public bool IsModule                  => Has(Module);
    public bool IsCompilationUnit         => Has(CompilationUnit);

    /// <summary>
    /// Each object-kind test is independent, so a value holding several object bits answers true to
    /// each of them.
    /// </summary>
    public bool IsTableObject             => Has(TableObject);
    public bool IsTableExtensionObject    => Has(TableExtensionObject);
    public bool IsPageObject              => Has(PageObject);
    public bool IsPageExtensionObject     => Has(PageExtensionObject);
    public bool IsPageCustomizationObject => Has(PageCustomizationObject);
    public bool IsEnumObject              => Has(EnumObject);
    public bool IsEnumExtensionObject     => Has(EnumExtensionObject);
    public bool IsCodeunitObject          => Has(CodeunitObject);
    public bool IsInterfaceObject         => Has(InterfaceObject);
    public bool IsQueryObject             => Has(QueryObject);
    public bool IsReportObject            => Has(ReportObject);
    public bool IsReportExtensionObject   => Has(ReportExtensionObject);
    public bool IsXmlPortObject           => Has(XmlPortObject);
    public bool IsControlAddInObject      => Has(ControlAddInObject);
    // This is an object type with essentially no declaration (but constructor-ish "new" method) which is converted to DotNet variables.
    public bool IsDotNetObject            => Has(DotNetObject);
    // System-related stub objects.
    public bool IsProfileObject           => Has(ProfileObject);
    public bool IsProfileExtensionObject  => Has(ProfileExtensionObject);
    public bool IsPermissionSetObject     => Has(PermissionSetObject);
    public bool IsPermissionSetExtensionObject => Has(PermissionSetExtensionObject);
    public bool IsEntitlementObject       => Has(EntitlementObject);
    // If it is possible for an object to represent multiple bits, then "IsX" property is (true) for any of them.
    public bool IsObject                  => ObjectSet.Any(this);

    /// <summary>
    /// ToPrettyString tests these relation kinds before any object kind, so a value combining
    /// ExtendsObject with TableObject is labelled Extends.
    /// </summary>
    public bool IsNamespaceDeclaration    => Has(NamespaceDeclaration);
    public bool IsUsingDirective          => Has(UsingDirective);
    public bool IsObjectExtension         => Has(ObjectExtension);
    public bool IsImplementsInterface     => Has(ImplementsInterface);
    public bool IsExtendsObject           => Has(ExtendsObject);
    public bool IsCustomizesObject        => Has(CustomizesObject);
    public bool IsInterfaceImplementation => Has(InterfaceImplementation);

    /// <summary>
    /// Tests the ObjectCustomization bit, not PageCustomizationObject.
    /// </summary>
    public bool IsCustomization           => Has(ObjectCustomization);
    /// <summary>
    /// Only the ObjectExtension bit counts, so a value holding TableExtensionObject alone gives
    /// false here.
    /// </summary>
    public bool IsExtensionObject         => Has(ObjectExtension); // Name collision of terms between "extension" and "extends".
    public bool IsVirtual                 => Has(Virtual);
    /// <summary>
    /// IsKey and IsField use the table kinds; IsField tests TableField only, so a PageField gives
    /// false.
    /// </summary>
    public bool IsKey                     => Has(TableKey);

    public bool IsField                   => Has(TableField);
    public bool IsDisabled                => Has(Disabled);
    public bool IsObsoletePending         => Has(ObsoletePending);
    public bool IsObsoleteRemoved         => Has(ObsoleteRemoved);
    public bool IsFieldModification       => Has(TableFieldModification);

    public bool IsFieldGroup              => Has(TableFieldGroup);
    public bool IsFieldGroupModification  => Has(TableFieldGroupModification);

    /// <summary>
    /// Trigger and TriggerEvent are separate bits, so IsTrigger is false for a value holding
    /// TriggerEvent alone.
    /// </summary>
    public bool IsTrigger                 => Has(Trigger);
    public bool IsTriggerEvent            => Has(TriggerEvent);

    /// <summary>
    /// EventPublisher and EventSubscriber belong to AbstractSet, so Concretized drops them while
    /// Event is kept.
    /// </summary>
    public bool IsEventPublisher          => Has(EventPublisher);
    public bool IsEventSubscriber         => Has(EventSubscriber);

    public bool IsEnumValue               => Has(EnumValue);
    public bool IsOptionValue             => Has(OptionValue);

    public bool IsDotNetAssembly          => Has(DotNetAssembly);
    public bool IsDotNetType              => Has(DotNetType);

    // Yes, Has(RequestPage) does work for Report extensions, but only to express that a Report extension modifies the request page.
    // If it's the actual trigger/gives the declaration of the request page extension, it has a different NodeType, this one will not cut it.
    public bool IsRequestPage             => Has(RequestPage);

    /// <summary>
    /// True if this shares any bit with PageControlDeclarationSet; ToPrettyString uses it to
    /// relabel plural control kinds as Controls.
    /// </summary>
    public bool IsPageControlDeclaration  => PageControlDeclarationSet.Any(this);

    public bool IsPageControlGroup        => Has(PageControlGroup);
    public bool IsPageControlArea         => Has(PageControlArea);
    public bool IsPageLabel               => Has(PageLabel);
    public bool IsPagePart                => Has(PagePart);
    public bool IsPageField               => Has(PageField);
    public bool IsPageChartPart           => Has(PageChartPart);
    public bool IsPageSystemPart          => Has(PageSystemPart);

    /// <summary>
    /// The control change kind and the add, modify and move kinds below are bits separate from the
    /// declarations in PageControlDeclarationSet.
    /// </summary>
    public bool IsPageControlChange       => Has(PageControlChange);
    // Also applies to tables, but I did not yet find where they are represented (in AL at least) as CSTs.
    public bool IsAddControls             => Has(AddControls);
    public bool IsModifyControl           => Has(ModifyControl);
    public bool IsMoveControls            => Has(MoveControls);

    /// <summary>
    /// Layout bits returned by OfPageGroupKind; none of them is in PageControlDeclarationSet.
    /// </summary>
    public bool IsCueGroup                => Has(CueGroup);
    public bool IsFixed                   => Has(Fixed);
    public bool IsGrid                    => Has(Grid);
    public bool IsGroup                   => Has(Group);
    public bool IsRepeater                => Has(Repeater);
    public bool IsPageUserControl         => Has(PageUserControl);

    // Action area, regardless of its name, works both as a declaration and a change.
    public bool IsPageActionDeclaration   => PageActionDeclarationSet.Any(this);

    /// <summary>
    /// Each property from here down to IsPageActionSeparator tests a member of
    /// PageActionDeclarationSet.
    /// </summary>
    public bool IsPageActionArea          => Has(PageActionArea);
    public bool IsPageActionGroup         => Has(PageActionGroup);
    public bool IsPageAction              => Has(PageAction);
    public bool IsPageActionRef           => Has(PageActionRef);
    public bool IsPageCustomAction        => Has(PageCustomAction);
    public bool IsPageSystemAction        => Has(PageSystemAction);
    public bool IsPageFileUploadAction    => Has(PageFileUploadAction);
    public bool IsPageActionSeparator     => Has(PageActionSeparator);

    public bool IsPageActionChange        => Has(PageActionChange);

    // Also applies to tables(?), but I did not yet find where they are represented (in AL at least) as CSTs.
    public bool IsAddActions              => Has(AddActions);
    public bool IsModifyAction            => Has(ModifyAction);
    public bool IsMoveActions             => Has(MoveActions);

    // When the value has two names, I chose the shortest as a Has and property, and the longest as the enum value name.
    // When a name differs but is exactly the same length, it's essentially random :D.
    public bool IsPageView                => Has(PageView);
    /// <summary>
    /// IsPageViewChange and IsViewChange test the same bit, as do IsPageView and IsView.
    /// </summary>
    public bool IsPageViewChange          => Has(PageViewChange);

    public bool IsAddViews                => Has(AddViews);
    public bool IsModifyView              => Has(ModifyView);
    public bool IsMoveViews               => Has(MoveViews);

    public bool IsReportDataItem          => Has(ReportDataItem);
    public bool IsReportColumn            => Has(ReportColumn);
    
    public bool IsReportLayout            => Has(ReportLayout);
    public bool IsReportLabel             => Has(ReportLabel);
    
    public bool IsReportSection           => Has(ReportSection);
    public bool IsReportSectionControl    => Has(ReportSectionControl);

    public bool IsReportDataItemChange    => Has(ReportDataItemChange);
    /// <summary>
    /// An Any test over ReportDataSetChangeSet, so it is true for ReportDataItemChange as well as
    /// for the modify and add kinds.
    /// </summary>
    public bool IsReportDataSetChange     => ReportDataSetChangeSet.Any(this);
    public bool IsReportModifyDataItem    => Has(ReportModifyDataItem);
    public bool IsReportAddColumns        => Has(ReportAddColumns);
    public bool IsReportAddDataItems      => Has(ReportAddDataItems);
    public bool IsReportExtensionRequestPage => Has(ReportExtensionRequestPage);

    public bool IsQueryDataItem           => Has(QueryDataItem);
    public bool IsQueryColumn             => Has(QueryColumn);
    public bool IsQueryFilter             => Has(QueryFilter);

    public bool IsXmlPortNode             => Has(XmlPortNode);
    public bool IsXmlPortTableElement     => Has(XmlPortTableElement);
    public bool IsXmlPortFieldAttribute   => Has(XmlPortFieldAttribute);
    public bool IsXmlPortTextAttribute    => Has(XmlPortTextAttribute);
    public bool IsXmlPortFieldElement     => Has(XmlPortFieldElement);
    public bool IsXmlPortTextElement      => Has(XmlPortTextElement);

    public bool IsTextConstant   => Has(TextConstant);
    public bool IsType           => Has(Type);
    /// <summary>
    /// True for a report, query or XmlPort data item, since DataItemSet unions the three.
    /// </summary>
    public bool IsDataItem       => DataItemSet.Any(this);
    public bool IsVariable       => Has(Variable);
    public bool IsProcedure      => Has(Procedure);
    public bool IsParameter      => Has(Parameter);

    public bool IsEvent          => Has(Event);
    public bool IsAnnotation     => Has(Annotation);
    public bool IsProperty       => Has(Property);
    public bool IsTableRelation  => Has(TableRelation);
    /// <summary>
    /// Tests the same bit as IsPageView.
    /// </summary>
    public bool IsView           => Has(PageView);
    public bool IsViewChange     => Has(PageViewChange);

    // This does not consider control and action declarations, which can also be extended from pages.
    public bool IsExtensionDeclaration  => ExtensionDeclarationSet.Any(this);
    /// <summary>
    /// Answers for report and query columns alike through ColumnSet.
    /// </summary>
    public bool IsColumn                => ColumnSet.Any(this);
    
    /// <summary>
    /// A field is primarily enabled only when none of Disabled, ObsoletePending and ObsoleteRemoved
    /// is set; TableField with no flags qualifies.
    /// </summary>
    public bool IsPrimarilyEnabledField                   => IsField && !IsDisabled && !IsObsoletePending && !IsObsoleteRemoved;
    /// <summary>
    /// Disabled takes precedence over both obsolete flags: TableField|Disabled|ObsoletePending is
    /// primarily disabled and not primarily obsolete-pending.
    /// </summary>
    public bool IsPrimarilyDisabledField                  => IsField &&  IsDisabled;
    /// <summary>
    /// A field that carries both obsolete flags without Disabled is true for this and the next
    /// property at once, since neither excludes the other.
    /// </summary>
    public bool IsPrimarilyObsoletePendingField           => IsField &&  IsObsoletePending && !IsDisabled;
    public bool IsPrimarilyObsoleteRemovedField           => IsField &&  IsObsoleteRemoved && !IsDisabled;

    /// <summary>
    /// Removes every AbstractSet bit; for Procedure|EventSubscriber the result is Procedure.
    /// </summary>
    public OutlineNodeTypes Concretized   => this & ~AbstractSet;
    /// <summary>
    /// Concretizes the argument, not this value, then asks for any shared bit:
    /// EventSubscriber.HasConcrete(Procedure|EventSubscriber) is false because only Procedure
    /// survives.
    /// </summary>
    public bool HasConcrete(OutlineNodeTypes x) => Any(x.Concretized);

    /// <summary>
    /// Scope bits as returned by OfProcedureScope; ToPrettyString reads them only under
    /// IsProcedure.
    /// </summary>
    public bool IsGlobalScope             => Has(ScopeGlobal);
    public bool IsLocalScope              => Has(ScopeLocal);
    public bool IsProtectedScope          => Has(ScopeProtected);
    public bool IsInternalScope           => Has(ScopeInternal);
    
    /// <summary>
    /// Positioning bits as returned by OfPositioning; if several are present, each property answers
    /// independently.
    /// </summary>
    public bool IsBefore                  => Has(PositioningBefore);
    public bool IsAfter                   => Has(PositioningAfter);
    public bool IsFirst                   => Has(PositioningFirst);
    public bool IsLast                    => Has(PositioningLast);

    /// <summary>
    /// Maps a PageGroupKind to one layout bit by asking its Is properties in arm order; the first
    /// true one wins, and a kind for which none is true throws SwitchExpressionException carrying
    /// the kind.
    /// </summary>
    public static OutlineNodeTypes OfPageGroupKind(PageGroupKind kind)
        => kind switch
        {
            _ when kind.IsCueGroup => CueGroup,
            _ when kind.IsFixed    => Fixed,
            _ when kind.IsGrid     => Grid,
            _ when kind.IsGroup    => Group,
            _ when kind.IsRepeater => Repeater,
            _ => throw new SwitchExpressionException(kind)
        };

    /// <summary>
    /// Checks Local, Internal, Protected and then Global, returning the first matching scope bit;
    /// the result carries no Procedure bit of its own.
    /// </summary>
    public static OutlineNodeTypes OfProcedureScope(ProcedureScope scope)
        => scope switch
        {
            _ when scope.IsLocal     => ScopeLocal,
            _ when scope.IsInternal  => ScopeInternal,
            _ when scope.IsProtected => ScopeProtected,
            _ when scope.IsGlobal    => ScopeGlobal,
            _ => throw new SwitchExpressionException(scope)
        };

    /// <summary>
    /// Checks After before Before, then First and Last; no match throws, which also makes each of
    /// the To helpers below throw.
    /// </summary>
    public static OutlineNodeTypes OfPositioning(Positioning positioning)
        => positioning switch
        {
            _ when positioning.IsAfter  => PositioningAfter,
            _ when positioning.IsBefore => PositioningBefore,
            _ when positioning.IsFirst  => PositioningFirst,
            _ when positioning.IsLast   => PositioningLast,
            _ => throw new SwitchExpressionException(positioning)
        };
    /// <summary>
    /// Each helper ORs a change kind with one positioning bit: a positioning whose IsAfter is true
    /// gives AddControls|PositioningAfter, which ToPrettyString renders as Add Controls After when
    /// spaced.
    /// </summary>
    public static OutlineNodeTypes AddControlsTo(Positioning positioning)    => AddControls   | OfPositioning(positioning);
    public static OutlineNodeTypes MoveControlsTo(Positioning positioning)   => MoveControls  | OfPositioning(positioning);
    public static OutlineNodeTypes AddActionsTo(Positioning positioning)     => AddActions    | OfPositioning(positioning);
    public static OutlineNodeTypes MoveActionsTo(Positioning positioning)    => MoveActions   | OfPositioning(positioning);
    public static OutlineNodeTypes AddViewsTo(Positioning positioning)       => AddViews      | OfPositioning(positioning);
    public static OutlineNodeTypes MoveViewsTo(Positioning positioning)      => MoveViews     | OfPositioning(positioning);
    /// <summary>
    /// Report data items use ReportAddDataItems, whose pretty label likewise appends
    /// PositioningText.
    /// </summary>
    public static OutlineNodeTypes AddDataItemsTo(Positioning positioning)   => ReportAddDataItems | OfPositioning(positioning);

    /// <summary>
    /// Collapses any control declaration kind to the whole control set and any action declaration
    /// kind to the whole action set, so a PageField and a PageLabel give equal results. Controls
    /// are tested first, so a value with bits from both sets maps to the control set; anything else
    /// is returned unchanged.
    /// </summary>
    public OutlineNodeTypes CollectionType        => IsPageControlDeclaration   ? PageControlDeclarationSet
                                                   : IsPageActionDeclaration    ? PageActionDeclarationSet
                                                   : this;


    /// <summary>
    /// Text for the positioning bit; a value with none of the four yields a visible marker string
    /// instead of throwing.
    /// </summary>
    public string PositioningText
    {
        get
        {
            // Unlike OfPositioning, Before is tested first here, which matters only when more than
            // one positioning bit is set.
            return this switch
            {
                _ when Has(PositioningBefore)  => "Before",
                _ when Has(PositioningAfter)   => "After",
                _ when Has(PositioningFirst)   => "First",
                _ when Has(PositioningLast)    => "Last",
                _ => "?MISSING_POSITIONING¿",
            };
        }
    }

    /// <summary>
    /// Returns one display label chosen by the first matching arm, so arm order sets the priority
    /// for values with several bits; spaced keeps the spaces and pluralized adds plural endings.
    /// </summary>
    public string ToPrettyString(bool spaced = false, bool pluralized = false)
    {
        // Example: Procedure|ScopeLocal matches no earlier arm, reaches IsProcedure, and the inner
        // switch gives Local Procedure, or LocalProcedures when pluralized and unspaced. Some
        // labels repeat, such as Field for TableField and PageField, so the text alone does not
        // identify the bit. Arms without pluralSuffix, such as Namespace, DotNet, Request Page and
        // Modify Control, never change when pluralized.
        string s = this switch
        {
            _ when IsNamespaceDeclaration => "Namespace",
            _ when IsUsingDirective       => $"Using{pluralSuffix('s')}",
            _ when IsObjectExtension      => $"Extension{pluralSuffix('s')}",
            _ when IsCustomization        => $"Customization{pluralSuffix('s')}",
            _ when IsImplementsInterface  => "Implements",
            _ when IsExtendsObject        => "Extends",
            _ when IsCustomizesObject     => "Customizes",
            _ when IsInterfaceImplementation => $"Implementation{pluralSuffix('s')}",
            _ when IsModule               => $"Module{pluralSuffix('s')}",
            _ when IsCompilationUnit      => $"Compilation Unit{pluralSuffix('s')}",
            _ when IsTableObject          => $"Table{pluralSuffix('s')}",
            _ when IsTableExtensionObject => $"TableExtension{pluralSuffix('s')}",
            _ when IsPageObject           => $"Page{pluralSuffix('s')}",
            _ when IsPageExtensionObject  => $"PageExtension{pluralSuffix('s')}",
            _ when IsPageCustomizationObject => $"PageCustomization{pluralSuffix('s')}",
            _ when IsEnumObject           => $"Enum{pluralSuffix('s')}",
            _ when IsEnumExtensionObject  => $"EnumExtension{pluralSuffix('s')}",
            _ when IsCodeunitObject       => $"Codeunit{pluralSuffix('s')}",
            _ when IsInterfaceObject      => $"Interface{pluralSuffix('s')}",
            _ when IsQueryObject          => $"Query{pluralSuffix('s')}",
            _ when IsReportObject         => $"Report{pluralSuffix('s')}",
            _ when IsReportExtensionObject => $"ReportExtension{pluralSuffix('s')}",
            _ when IsXmlPortObject        => $"XmlPort{pluralSuffix('s')}",
            _ when IsControlAddInObject   => $"ControlAddIn{pluralSuffix('s')}",
            _ when IsDotNetObject         => "DotNet",
            _ when IsProfileObject        => $"Profile{pluralSuffix('s')}",
            _ when IsProfileExtensionObject  => $"ProfileExtension{pluralSuffix('s')}",
            _ when IsPermissionSetObject     => $"PermissionSet{pluralSuffix('s')}",
            _ when IsPermissionSetExtensionObject => $"PermissionSetExtension{pluralSuffix('s')}",
            _ when IsEntitlementObject       => $"Entitlement{pluralSuffix('s')}",
            _ when IsRequestPage             => "Request Page",
            _ when IsReportExtensionRequestPage => "Request Page Extension",
            _ when IsTextConstant         => $"Text Constant{pluralSuffix('s')}",
            _ when IsField                => $"Field{pluralSuffix('s')}",
            _ when IsFieldModification    => $"Field Modification{pluralSuffix('s')}",
            _ when IsFieldGroup           => $"Field Group{pluralSuffix('s')}",
            _ when IsFieldGroupModification  => $"Field Group Modification{pluralSuffix('s')}",
            _ when IsKey                  => $"Key{pluralSuffix('s')}",
            _ when IsProcedure => this switch
            {
                _ when IsGlobalScope     => $"Procedure{pluralSuffix('s')}",
                _ when IsLocalScope      => $"Local Procedure{pluralSuffix('s')}",
                _ when IsProtectedScope  => $"Protected Procedure{pluralSuffix('s')}",
                _ when IsInternalScope   => $"Internal Procedure{pluralSuffix('s')}",
                _ => $"Procedure{pluralSuffix('s')}" // default
            },
            _ when IsParameter => $"Parameter{pluralSuffix('s')}",
            _ when IsAnnotation           => $"Annotation{pluralSuffix('s')}",
            _ when IsProperty             => pluralized ? "Properties" : "Property",
            _ when IsTableRelation        => $"Table Relation{pluralSuffix('s')}",
            _ when IsEnumValue            => $"Enum Value{pluralSuffix('s')}",
            _ when IsOptionValue          => $"Option Value{pluralSuffix('s')}",
            _ when IsDotNetAssembly       => pluralized ? "DotNet Assemblies" : "DotNet Assembly",
            _ when IsDotNetType           => $"DotNet Type{pluralSuffix('s')}",
            _ when IsPageControlArea      => $"Control Area{pluralSuffix('s')}",
            _ when IsPageControlGroup     => $"Control Group{pluralSuffix('s')}",
            _ when IsCueGroup             => $"Cue Group{pluralSuffix('s')}",
            _ when IsFixed                => $"Fixed{pluralSuffix('s')}",
            _ when IsGrid                 => $"Grid{pluralSuffix('s')}",
            _ when IsGroup                => $"Group{pluralSuffix('s')}",
            _ when IsRepeater             => $"Repeater{pluralSuffix('s')}",
            _ when IsPageLabel            => $"Label{pluralSuffix('s')}",
            _ when IsPageField            => $"Field{pluralSuffix('s')}",
            _ when IsPageChartPart        => $"Chart Part{pluralSuffix('s')}",
            _ when IsPageSystemPart       => $"System Part{pluralSuffix('s')}",
            _ when IsPagePart             => $"Page Part{pluralSuffix('s')}",
            _ when IsPageUserControl      => $"User Control{pluralSuffix('s')}",
            _ when IsPageActionArea       => $"Action Area{pluralSuffix('s')}",
            _ when IsPageActionGroup      => $"Action Group{pluralSuffix('s')}",
            _ when IsPageAction           => $"Action{pluralSuffix('s')}",
            _ when IsPageActionRef        => $"Action Reference{pluralSuffix('s')}",
            _ when IsPageCustomAction     => $"Custom Action{pluralSuffix('s')}",
            _ when IsPageSystemAction     => $"System Action{pluralSuffix('s')}",
            _ when IsPageFileUploadAction => $"File Upload Action{pluralSuffix('s')}",
            _ when IsPageActionSeparator  => $"Action Separator{pluralSuffix('s')}",
            _ when IsPageControlChange    => $"Control Change{pluralSuffix('s')}",
            _ when IsAddControls          => "Add Controls " + this.PositioningText,
            _ when IsModifyControl        => "Modify Control",
            _ when IsMoveControls         => "Move Controls " + this.PositioningText,
            _ when IsPageActionChange     => $"Action Change{pluralSuffix('s')}",
            _ when IsAddActions           => "Add Actions " + this.PositioningText,
            _ when IsModifyAction         => "Modify Action",
            _ when IsMoveActions          => "Move Actions " + this.PositioningText,
            _ when IsPageView             => $"View{pluralSuffix('s')}",
            _ when IsPageViewChange       => $"View Change{pluralSuffix('s')}",
            _ when IsAddViews             => "Add Views " + PositioningText,
            _ when IsModifyView           => "Modify View",
            _ when IsMoveViews            => "Move Views " + PositioningText,
            _ when IsReportDataItem       => $"Data Item{pluralSuffix('s')}",
            _ when IsReportColumn         => $"Column{pluralSuffix('s')}",
            _ when IsReportLayout         => $"Layout{pluralSuffix('s')}",
            _ when IsReportLabel          => $"Label{pluralSuffix('s')}",
            _ when IsReportSection        => $"Section{pluralSuffix('s')}",
            _ when IsReportSectionControl => $"Section Control{pluralSuffix('s')}",
            _ when IsReportModifyDataItem => $"Modify Data Item{pluralSuffix('s')}",
            _ when IsReportDataItemChange => $"Data Item Change{pluralSuffix('s')}",
            _ when IsReportAddColumns     => "Add Columns",
            _ when IsReportAddDataItems   => "Add Data Items " + PositioningText,
            _ when IsXmlPortNode          => $"Xml Node{pluralSuffix('s')}",
            _ when IsXmlPortTableElement  => $"Table Element{pluralSuffix('s')}",
            _ when IsXmlPortFieldAttribute => $"Field Attribute{pluralSuffix('s')}",
            _ when IsXmlPortTextAttribute => $"Text Attribute{pluralSuffix('s')}",
            _ when IsXmlPortFieldElement  => $"FieldElement{pluralSuffix('s')}",
            _ when IsXmlPortTextElement   => $"Text Element{pluralSuffix('s')}",
            _ when IsVariable             => $"Variable{pluralSuffix('s')}",
            _ when IsTrigger              => $"Trigger{pluralSuffix('s')}",
            _ when IsTriggerEvent         => $"Trigger Event{pluralSuffix('s')}",
            _ when IsEventPublisher       => $"Event Publisher{pluralSuffix('s')}",
            _ when IsEventSubscriber      => $"Event Subscriber{pluralSuffix('s')}",
            _ when IsEvent                => $"Event{pluralSuffix('s')}",
            _ when IsQueryDataItem        => $"Data Item{pluralSuffix('s')}",
            _ when IsQueryColumn          => $"Column{pluralSuffix('s')}",
            _ when IsQueryFilter          => $"Filter{pluralSuffix('s')}",
            _ when IsType                 => $"Type{pluralSuffix('s')}",
            _ => "?UNRECOGNIZED_NODE_TYPE¿"
        };
        // Plural control and action declarations are relabelled after the switch, overriding their
        // own plural: a PageField becomes Controls, not Fields. Layout kinds such as Group are
        // outside PageControlDeclarationSet and keep their own plural.
        if (pluralized)
        {
            if (IsPageControlDeclaration) s = "Controls";
            else if (IsPageActionDeclaration) s = "Actions";
        }
        // Spaces are removed last, so this also applies to the Controls and Actions labels and to
        // the appended PositioningText: Add Controls After becomes AddControlsAfter.
        if (!spaced)
        {
            s = s.Replace(" ", "");
        }
        return s;
        // A local function, callable although declared after the return; it yields the given
        // letter when pluralized and nothing otherwise. It covers only plurals formed by one
        // trailing s, so Properties and DotNet Assemblies are spelled out in their own arms.
        string pluralSuffix(char x) => pluralized ? $"{x}" : "";
    }

    /// <summary>
    /// Appends name to a shared list, writing a comma and space before every item except the first;
    /// the caller starts first as true and passes the same flag for each item. Example: A then B
    /// produces A, B.
    /// </summary>
    internal static void AppendListItem(ref Utf8ValueStringBuilder builder, ref bool first, ReadOnlySpan<char> name)
    {
        if (!first)
        {
            builder.Append(", ");
        }
        builder.Append(name);
        // Cleared after the first append, so every later item gets a separator.
        first = false;
    }
}
