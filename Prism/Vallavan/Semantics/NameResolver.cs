// Vallavan.Semantics: the resolver behind SemanticAnalysis.resolveNames.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Folding;
using Vallavan.Index;
using Vallavan.Syntax;
using Decl = Vallavan.Semantics.SemanticAnalysis.DeclarationReference;
using Named = Vallavan.Semantics.SemanticAnalysis.NamedDeclaration;
using R = Vallavan.Index.ObjectIndexSearchResult<Vallavan.Index.SymbolContext>;

namespace Vallavan.Semantics;

/// Resolves the names of one object: walks its procedure and trigger bodies with the scope of each, and looks the names up
/// in the routine, the object (and what it extends or shows), the objects the values before a dot are of, and the built-ins.
internal sealed class NameResolver(WorkspaceSymbolIndex symbols, int symbol, AlObject alObject)
{
    /// The type of a value: a built-in type, and for record, codeunit, page... types the object (-1: none found).
    sealed record Value(TypeId Type, int Object);

    /// What a name can be: the declaration it refers to, the type of its value, and the object whose module names that type.
    sealed record Member(Decl Reference, TypeDefinition Type, int Context);

    /// The names of the object whose code runs, by the kind of object.
    static readonly Dictionary<string, (ObjectType Object, TypeId Type)> CurrentObjects = new(StringComparer.OrdinalIgnoreCase)
    {
        ["CurrPage"] = (ObjectType.Page, TypeId.Page), ["CurrReport"] = (ObjectType.Report, TypeId.Report), ["CurrXMLport"] = (ObjectType.XmlPort, TypeId.XMLport),
    };

    /// <summary>
    /// Shared index of built-in types, consulted for instance methods, unqualified and type-static
    /// functions, and to tell type names from unknown names.
    /// </summary>
    readonly DataTypeIndex builtIns = DataTypeIndex.Instance;
    /// <summary>
    /// Every name met, resolved or not, in walk order; Found, FoundObject, BuiltIn, Unresolved and
    /// Subscriber each append one entry per call.
    /// </summary>
    readonly List<SemanticReference> found = [];
    /// <summary>
    /// Members per object symbol, built on first request and reused by every scope that merges that
    /// object.
    /// </summary>
    readonly Dictionary<int, List<Member>> objectMembers = [];
    /// <summary>
    /// Merged name tables keyed by the name of the method that built them and the object, so the
    /// different views of one object are cached apart.
    /// </summary>
    readonly Dictionary<(string Scope, int Object), Dictionary<string, Member>> scopes = [];
    /// <summary>
    /// ResolveObject results keyed by the context's module rather than the context object, so all
    /// objects of one module share a lookup.
    /// </summary>
    readonly Dictionary<(Guid Module, ObjectReference Target), int> resolvedObjects = [];
    /// <summary>
    /// Values of the enclosing with statements; enumerating a Stack yields the innermost first,
    /// which Name relies on.
    /// </summary>
    readonly Stack<Value> withs = [];
    /// <summary>
    /// Return types of this object's procedures by case-insensitive name, first declaration
    /// winning; Members reads it to type calls of the object's own procedures.
    /// </summary>
    readonly Dictionary<string, TypeDefinition> returnTypes = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// globals is built once per Resolve; locals is replaced for each routine before its body is
    /// walked.
    /// </summary>
    Dictionary<string, Member> globals, locals;
    /// <summary>
    /// basis is the object BasisObject returns for symbol; recordTable is the table Rec and xRec
    /// stand for, -1 when there is none.
    /// </summary>
    int basis, recordTable;

    internal ImmutableArray<SemanticReference> Resolve()
    {
        // returnTypes must be filled before anything calls Members(symbol), as the Merge below
        // does: Members caches its list, so procedures read earlier would keep a null type.
        var routines = AlObjectFolding.Routines(alObject);
        foreach (var p in routines.OfType<ProcedureDeclaration.Procedure>())
            returnTypes.TryAdd(p.item3.Name, p.item5?.Value.type);
        basis = symbols.BasisObject(symbol);
        // A table is its own record table; a page uses the first symbolic SourceTable dependency
        // of its basis, and a page without one, like any other object kind, gets -1.
        recordTable = symbols.Object(basis).ObjectType switch
        {
            ObjectType.Table => basis,
            ObjectType.Page => symbols.ObjectDependencies(basis).FirstOrDefault(d => d.DependencyType == ObjectDependencyType.SourceTable && d.Node.IsSymbolic)?.Node is ObjectGraphNode.Symbolic t ? t.Item : -1,
            _ => -1,
        };
        // This object's members minus page controls, actions and triggers come first, then the
        // basis's members minus also its variables; TryAdd keeps the first, so the object's own
        // declarations shadow the basis's.
        globals = Merge([symbol], Named.Tags.LayoutControlField, Named.Tags.LayoutControlPartAction, Named.Tags.LayoutTrigger);
        foreach (var (name, member) in Merge([basis], Named.Tags.ValueVariable, Named.Tags.LayoutControlField, Named.Tags.LayoutControlPartAction, Named.Tags.LayoutTrigger))
            globals.TryAdd(name, member);
        // Record fields, keys and procedures only fill names still free, so a global or procedure
        // of the same name wins over a field.
        if (recordTable >= 0)
            foreach (var (name, member) in RecordMembers(recordTable)) globals.TryAdd(name, member);

        foreach (var routine in routines)
            switch (routine)
            {
                case ProcedureDeclaration.Procedure p:
                    locals = Locals(p.item4, p.item5?.Value, p.item6);
                    // Subscriber annotations are resolved before the body, so their entries
                    // precede the body's names in found.
                    foreach (var annotation in p.item1) Subscriber(annotation);
                    Walk(p.item7);
                    break;
                case ProcedureDeclaration.Trigger t:
                    locals = Locals(t.item2, null, t.item3);
                    Walk(t.item4);
                    break;
            }
        return [.. found];
    }

    /// <summary>
    /// Case-insensitive scope in which the first declaration of a name wins: parameters, then the
    /// named return value, then variables in section order; e.g. a parameter Qty and a variable qty
    /// leave only the parameter.
    /// </summary>
    Dictionary<string, Member> Locals(FSharpList<Parameter> parameters, ReturnValue returnValue, FSharpList<VariableDeclarations> sections)
    {
        var scope = new Dictionary<string, Member>(StringComparer.OrdinalIgnoreCase);
        foreach (var p in parameters) scope.TryAdd(p.name.Name, Own(Named.NewValueParameter(p.name), p.type));
        if (returnValue?.name is { } name) scope.TryAdd(name.Value.Name, Own(Named.NewValueReturnVariable(name.Value), returnValue.type));
        foreach (var section in sections)
            foreach (var v in section.variables) scope.TryAdd(v.name.Name, Own(Named.NewValueVariable(v.name), v.type));
        return scope;
    }

    /// <summary>
    /// A member declared in this object, so its type is later resolved through this object's
    /// module.
    /// </summary>
    Member Own(Named declaration, TypeDefinition type) => new(Decl.NewMemberDeclarationReference(symbol, declaration), type, symbol);

    // ---- the objects' members

    /// What an object declares: globals, procedures, fields, keys, field groups, enum values, controls, actions, triggers,
    /// report data items and xmlport elements (as variables) and query columns, in the order it declares them.
    List<Member> Members(int s)
    {
        // Returned from cache after the first call; the index entries are taken in their order, so
        // Merge's first-wins keeps the earliest declaration.
        if (objectMembers.TryGetValue(s, out var members)) return members;
        objectMembers[s] = members = [];
        foreach (var result in symbols.objects[s].objectIndex.results)
        {
            // Each index entry becomes a declaration kind and a type. A procedure is typed only
            // when it belongs to this object, from returnTypes, so calling another object's
            // procedure yields no value. Report data items become record variables of their table,
            // xmlport text elements and attributes Text variables; the other kinds carry no type.
            var (declaration, type) = result switch
            {
                R.VariableIndex x => (Named.NewValueVariable(x.Item.identifier), x.Item.type.td),
                R.ProcedureIndex x => (Named.NewDataMethod(x.Item.identifier), s == symbol ? returnTypes.GetValueOrDefault(x.Item.identifier.Name) : null),
                R.FieldIndex x => (Named.NewDataField(x.Item.identifier), x.Item.type.td),
                R.KeyIndex x => (Named.NewDataKey(x.Item.identifier), null),
                R.FieldGroupIndex x => (Named.NewDataFieldGroup(x.Item.identifier), null),
                R.EnumValueIndex x => (Named.NewDataConstant(x.Item.identifier), null),
                R.PageControlIndex x => (Named.NewLayoutControlField(x.Item.identifier), null),
                R.PageActionIndex x => (Named.NewLayoutControlPartAction(x.Item.identifier), null),
                R.TriggerIndex x => (Named.NewLayoutTrigger(x.Item.identifier), null),
                R.ReportDataItemIndex x => (Named.NewValueVariable(x.Item.identifier), TypeDefinition.NewTypeRecord(x.Item.table, ImmutableArray<Position>.Empty)),
                R.XmlPortTableElementIndex x => (Named.NewValueVariable(x.Item.identifier), null),
                R.XmlPortTextElementIndex x => (Named.NewValueVariable(x.Item.identifier), TypeDefinition.NewTypeText(null, ImmutableArray<Position>.Empty)),
                R.XmlPortTextAttributeIndex x => (Named.NewValueVariable(x.Item.identifier), TypeDefinition.NewTypeText(null, ImmutableArray<Position>.Empty)),
                R.QueryColumnIndex x => (Named.NewDataField(x.Item.identifier), null),
                _ => (null, (TypeDefinition)null),
            };
            // Entries of kinds not listed give a null declaration and are dropped.
            if (declaration is not null) members.Add(new Member(Decl.NewMemberDeclarationReference(s, declaration), type, s));
        }
        return members;
    }

    /// The members of several objects by name, but those of the kinds left out, the first declaration of a name first.
    Dictionary<string, Member> Merge(IEnumerable<int> objects, params int[] without)
    {
        // Distinct stops an object listed twice from being scanned twice, and with TryAdd the
        // earlier object in the list, and within it the earlier declaration, keeps a name. Kinds
        // are filtered by the declaration's tag, e.g. passing LayoutTrigger drops all triggers.
        var scope = new Dictionary<string, Member>(StringComparer.OrdinalIgnoreCase);
        foreach (var s in objects.Distinct())
            foreach (var member in Members(s))
                if (!without.Contains(member.Reference.Localize.Tag)) scope.TryAdd(member.Reference.Localize.item.Name, member);
        return scope;
    }

    /// A scope of an object's names, merged on its first use.
    Dictionary<string, Member> Scope(string scope, int s, Func<Dictionary<string, Member>> merge) =>
        scopes.TryGetValue((scope, s), out var merged) ? merged : scopes[(scope, s)] = merge();

    /// What a record of a table has: the fields, keys and procedures of the table and of its extensions.
    Dictionary<string, Member> RecordMembers(int table) => Scope(nameof(RecordMembers), table, () =>
    {
        // The basis table comes before its extensions, so its declarations win a clash of names;
        // variables and triggers are left out.
        var basisTable = symbols.BasisObject(table);
        return Merge(new[] { basisTable }.Concat(symbols.Extensions(basisTable)), Named.Tags.ValueVariable, Named.Tags.LayoutTrigger);
    });

    /// The members of an object and of its extensions.
    Dictionary<string, Member> ExtendedMembers(int s) => Scope(nameof(ExtendedMembers), s, () => Merge(new[] { s }.Concat(symbols.Extensions(s))));

    /// The object a reference from an object names: one its module declares, else one a module it depends on declares,
    /// else the one object of the workspace (-1: none).
    internal static int ResolveObject(WorkspaceSymbolIndex symbols, int context, ObjectType type, Reference reference)
    {
        // Breadth-first over module dependencies: modules grows while it is scanned, each module
        // is added once, which also stops cycles, and the first module declaring the target wins,
        // so the context's own module beats its direct dependencies, which beat theirs.
        var target = new ObjectReference(type, reference);
        var modules = new List<Guid> { symbols.ModuleId(context) };
        for (var i = 0; i < modules.Count; i++)
        {
            if (symbols.TryObjectSymbol(new QualifiedObjectReference(modules[i], target)) is { IsSome: true } found) return found.Value;
            if (symbols.TryGetModule(modules[i]) is { } module)
                modules.AddRange(module.Value.Dependencies.Select(d => d.moduleId).Where(m => !modules.Contains(m)));
        }
        // Only when no reachable module declares the target does the context-free lookup apply.
        return symbols.TryContextFreeObjectSymbol(target) is { IsSome: true } any ? any.Value : -1;
    }

    /// The object a reference names, looked up once for each module that names it.
    int ResolveObject(int context, ObjectType type, Reference reference)
    {
        // E.g. two codeunits of one module naming the same table share one entry.
        var key = (symbols.ModuleId(context), new ObjectReference(type, reference));
        return resolvedObjects.TryGetValue(key, out var target) ? target : resolvedObjects[key] = ResolveObject(symbols, context, type, reference);
    }

    /// <summary>
    /// Arrays take their element type; record and temporary record both become TypeId.Record with
    /// their resolved table, and the other object types their object resolved from the context's
    /// module. Any other type is parsed as a TypeId from its case name after the four-character
    /// Type prefix, e.g. TypeText gives Text, with no object; a name that is no TypeId gives null.
    /// </summary>
    Value ToValue(TypeDefinition type, int context)
    {
        Value Of(TypeId typeId, ObjectType objectType, ObjectReference reference) => new(typeId, ResolveObject(context, objectType, reference.Reference));
        return type switch
        {
            null => null,
            TypeDefinition.TypeArray x => ToValue(x.Item2, context),
            TypeDefinition.TypeRecord x => Of(TypeId.Record, ObjectType.Table, x.Item1),
            TypeDefinition.TypeTemporaryRecord x => Of(TypeId.Record, ObjectType.Table, x.Item1),
            TypeDefinition.TypeCodeunit x => Of(TypeId.Codeunit, ObjectType.Codeunit, x.Item1),
            TypeDefinition.TypePage x => Of(TypeId.Page, ObjectType.Page, x.Item1),
            TypeDefinition.TypeTestPage x => Of(TypeId.TestPage, ObjectType.Page, x.Item1),
            TypeDefinition.TypeReport x => Of(TypeId.Report, ObjectType.Report, x.Item1),
            TypeDefinition.TypeXmlPort x => Of(TypeId.XMLport, ObjectType.XmlPort, x.Item1),
            TypeDefinition.TypeQuery x => Of(TypeId.Query, ObjectType.Query, x.Item1),
            TypeDefinition.TypeEnum x => Of(TypeId.Enum, ObjectType.Enum, x.Item1),
            TypeDefinition.TypeInterface x => Of(TypeId.Interface, ObjectType.Interface, x.Item1),
            _ => Enum.TryParse(type.GetType().Name[4..], true, out TypeId typeId) ? new(typeId, -1) : null,
        };
    }

    // ---- recording what names refer to

    Value Found(Identifier name, Member member)
    {
        // The value is typed in the member's Context, the declaring object, so type names resolve
        // through that object's module, not this one's.
        found.Add(new SemanticReference(symbol, name, FSharpOption<Decl>.Some(member.Reference)));
        return ToValue(member.Type, member.Context);
    }

    Value FoundObject(Identifier name, int target, Value value)
    {
        // The given value is returned as is and may be null, as for an enum type name.
        found.Add(new SemanticReference(symbol, name, FSharpOption<Decl>.Some(Decl.NewObjectDeclarationReference(target))));
        return value;
    }

    Value BuiltIn(Identifier name, ImmutableArray<BuiltInFunctionDefinition> definitions, int receiver)
    {
        // No definitions: the name is unresolved. Otherwise only the first overload is recorded
        // and supplies the return value, resolved in this object's context; a negative receiver is
        // recorded as none.
        if (definitions.IsDefaultOrEmpty) return Unresolved(name);
        var definition = definitions[0];
        found.Add(new SemanticReference(symbol, name, FSharpOption<Decl>.Some(Decl.NewBuiltInFunctionReference(definition,
            receiver >= 0 ? FSharpValueOption<int>.NewValueSome(receiver) : FSharpValueOption<int>.ValueNone))));
        return definition.ReturnType is null ? null : ToValue(definition.ReturnType.Value, symbol);
    }

    Value Unresolved(Identifier name)
    {
        // Returning null stops typing along a chain: a member after an unresolved receiver is
        // recorded as unresolved too.
        found.Add(new SemanticReference(symbol, name, null));
        return null;
    }

    // ---- bodies

    Member InScope(string name) => locals.TryGetValue(name, out var local) ? local : globals.GetValueOrDefault(name);

    /// <summary>
    /// Each statement kind visits its expressions and sub-statements in source order; kinds not
    /// listed record nothing.
    /// </summary>
    void Walk(Statement statement)
    {
        switch (statement)
        {
            case Statement.Assignment x: Eval(x.Item1); Eval(x.Item2); break;
            case Statement.CompoundAssignment x: Eval(x.Item1); Eval(x.Item3); break;
            case Statement.If x: Eval(x.Item1); Walk(x.Item2); if (x.Item3 is not null) Walk(x.Item3.Value); break;
            case Statement.Case x:
                Eval(x.Item1);
                foreach (var branch in x.Item2) { foreach (var v in branch.Values) Eval(v); Walk(branch.Statement); }
                if (x.Item3 is not null) Walk(x.Item3.Value);
                break;
            case Statement.While x: Eval(x.Item1); Walk(x.Item2); break;
            case Statement.Repeat x: foreach (var s in x.Item1) Walk(s); Eval(x.Item2); break;
            case Statement.For x: Name(x.Item1); Eval(x.Item2); Eval(x.Item4); Walk(x.Item5); break;
            case Statement.Foreach x: Name(x.Item1); Eval(x.Item2); Walk(x.Item3); break;
            case Statement.With x:
                var record = Eval(x.Item1);
                // Only a with whose value is known is pushed, and the same test guards the pop, so
                // the stack stays balanced across nested withs.
                if (record is not null) withs.Push(record);
                Walk(x.Item2);
                if (record is not null) withs.Pop();
                break;
            case Statement.Exit x: if (x.Item1 is not null) Eval(x.Item1.Value); break;
            case Statement.Call x: Eval(x.Item1); break;
            case Statement.Block x: foreach (var s in x.Item1) Walk(s); break;
        }
    }

    /// <summary>
    /// Gives the value of an expression, or null when its type is unknown, recording every name
    /// inside along the way.
    /// </summary>
    Value Eval(Expression expression)
    {
        switch (expression)
        {
            case Expression.Identifier x: return Name(x.Item);
            case Expression.Call { Item1: Expression.BinaryOp { Item: (var receiver, { Tag: BinaryOperator.Tags.Member }, Expression.Identifier method, _) } } x:
            {
                var (value, table) = MemberAccess(receiver, method.Item);
                // Field-argument functions need a record receiver; for CALCFIELDS, CALCSUMS,
                // SETAUTOCALCFIELDS and SETCURRENTKEY every argument may be a field, for the
                // others only the first.
                var fieldArguments = table >= 0 && BuiltInFunction.FieldArgumentFunctions.ContainsKey(method.Item.Name);
                var onlyFields = fieldArguments && BuiltInFunction.FieldArgumentFunctions[method.Item.Name] is FieldArgumentTableFunction.CALCFIELDS
                    or FieldArgumentTableFunction.CALCSUMS or FieldArgumentTableFunction.SETAUTOCALCFIELDS or FieldArgumentTableFunction.SETCURRENTKEY;
                var position = 0;
                // A bare identifier in such a position that names a member of the receiver's table
                // is recorded as that member without name lookup; e.g. in Cust.CalcFields(Balance,
                // Amount) both names are looked up in the table's members. Anything else is
                // evaluated normally.
                foreach (var argument in x.Item2)
                    if ((position++ == 0 || onlyFields) && fieldArguments && argument is Expression.Identifier field && RecordMembers(table).TryGetValue(field.Item.Name, out var member)) Found(field.Item, member);
                    else Eval(argument);
                return value;
            }
            // A call's value is its callee's, e.g. a procedure's return type.
            case Expression.Call x: { var value = Eval(x.Item1); foreach (var argument in x.Item2) Eval(argument); return value; }
            // An index keeps the indexed value, already the element type since ToValue unwraps
            // arrays.
            case Expression.Index x: { var value = Eval(x.Item1); foreach (var argument in x.Item2) Eval(argument); return value; }
            case Expression.ListLiteral x: foreach (var item in x.Item1) Eval(item); return null;
            case Expression.UnaryOp x: return Eval(x.Item.Item2);
            case Expression.BinaryOp { Item: (var left, { Tag: BinaryOperator.Tags.Member }, Expression.Identifier member, _) }: return MemberAccess(left, member.Item).Value;
            case Expression.BinaryOp { Item: (var left, { Tag: BinaryOperator.Tags.Namespace }, Expression.Identifier member, _) }: return Literal(left, member.Item);
            // Other binary operators take the left operand's value; the right is still walked for
            // its names.
            case Expression.BinaryOp x: { var value = Eval(x.Item.Item1); Eval(x.Item.Item3); return value; }
            default: return null;
        }
    }

    /// A name alone: a member of the record of an enclosing with, in scope, Rec, xRec, CurrPage..., a built-in function,
    /// or a type name (not a name of the code).
    Value Name(Identifier name)
    {
        // with records are tried first, innermost outward: a member of the record's table, else a
        // built-in instance method of its type, so these shadow locals and globals.
        foreach (var record in withs)
        {
            if (record.Object >= 0 && record.Type == TypeId.Record && RecordMembers(record.Object).TryGetValue(name.Name, out var field)) return Found(name, field);
            if (builtIns.InstanceMethods(record.Type, name) is { IsEmpty: false } methods) return BuiltIn(name, methods, record.Object);
        }
        if (InScope(name.Name) is { } member) return Found(name, member);
        // Rec and xRec both name recordTable, and only when it exists.
        if ((name.Name.Equals("Rec", StringComparison.OrdinalIgnoreCase) || name.Name.Equals("xRec", StringComparison.OrdinalIgnoreCase)) && recordTable >= 0)
            return FoundObject(name, recordTable, new Value(TypeId.Record, recordTable));
        // CurrPage, CurrReport and CurrXMLport name the basis object only when it is of the
        // matching kind.
        if (CurrentObjects.TryGetValue(name.Name, out var current) && symbols.Object(basis).ObjectType == current.Object)
            return FoundObject(name, basis, new Value(current.Type, basis));
        var functions = builtIns.UnqualifiedStaticMethods(name);
        if (!functions.IsEmpty) return BuiltIn(name, functions, -1);
        // A type name alone is not recorded and gives null; any other leftover name is recorded as
        // unresolved.
        return builtIns.TryDataType(name) is null ? Unresolved(name) : null;
    }

    /// receiver.name: a static built-in of a type name, else a member of the object the receiver's value is of, else a
    /// built-in method of its type; with the table of a record receiver (-1: none).
    (Value Value, int Table) MemberAccess(Expression receiver, Identifier name)
    {
        // An identifier counts as a type name only when nothing in scope has that name and it is
        // not Rec or a CurrPage-like name, so a variable named like a type shadows the type.
        if (receiver is Expression.Identifier type && InScope(type.Item.Name) is null && builtIns.TryDataType(type.Item) is { } dataType
            && !type.Item.Name.Equals("Rec", StringComparison.OrdinalIgnoreCase) && !CurrentObjects.ContainsKey(type.Item.Name))
            return (BuiltIn(name, builtIns.DataTypeStaticMethods(dataType.Value, name), -1), -1);
        var value = Eval(receiver);
        if (value is null) return (Unresolved(name), -1);
        var isRecord = value.Type is TypeId.Record or TypeId.TemporaryRecord;
        if (value.Object >= 0)
        {
            // Records look in their table and its extensions; CurrPage and the like on the basis
            // look in the basis and its extensions without variables; any other object exposes
            // only its procedures and those of its extensions.
            var scope = isRecord ? RecordMembers(value.Object)
                : value.Object == basis && receiver is Expression.Identifier { Item.Name: var current } && CurrentObjects.ContainsKey(current)
                    ? Scope(nameof(CurrentObjects), basis, () => Merge(new[] { basis }.Concat(symbols.Extensions(basis)), Named.Tags.ValueVariable))
                    : Scope(nameof(MemberAccess), value.Object, () => ExtendedMembers(value.Object).Where(m => m.Value.Reference.Localize.Tag == Named.Tags.DataMethod).ToDictionary(StringComparer.OrdinalIgnoreCase));
            // The table is passed back only for records, for Eval's field arguments.
            if (scope.TryGetValue(name.Name, out var member)) return (Found(name, member), isRecord ? value.Object : -1);
        }
        // No member of that name: try the built-in instance methods of the value's type, with its
        // object as receiver.
        return (BuiltIn(name, builtIns.InstanceMethods(value.Type, name), value.Object), isRecord ? value.Object : -1);
    }

    /// kind::name: an object literal (Database::Customer), an enum value ("Box Kind"::Large, or of a value of an enum
    /// type), or a member of a built-in option type (Action::OK, not a name of the code).
    Value Literal(Expression left, Identifier name)
    {
        // Only an identifier not in scope can be a kind; a variable of that name is evaluated
        // instead.
        if (left is Expression.Identifier kind && InScope(kind.Item.Name) is null)
        {
            // An object literal like Database::Customer resolves by name from this object's module
            // and evaluates to an Integer.
            if (ObjectDependencyScan.LiteralKinds.TryGetValue(kind.Item.Name, out var objectType))
            {
                var target = ResolveObject(symbol, objectType, Reference.NewName(name.Name));
                return target >= 0 ? FoundObject(name, target, new Value(TypeId.Integer, -1)) : Unresolved(name);
            }
            // Otherwise the left side may name an enum; its name is recorded as the enum object
            // before the value is looked up.
            var enumType = ResolveObject(symbol, ObjectType.Enum, Reference.NewName(kind.Item.Name));
            if (enumType >= 0)
            {
                FoundObject(kind.Item, enumType, null);
                return EnumValue(enumType, name);
            }
            // A built-in type name, such as an option type, gives null without recording the
            // member.
            if (builtIns.TryDataType(kind.Item) is not null) return null;
        }
        var value = Eval(left);
        // A value of a resolved enum type looks the name up among its values; any other value
        // passes through.
        return value is { Type: TypeId.Enum, Object: >= 0 } ? EnumValue(value.Object, name) : value;
    }

    Value EnumValue(int enumType, Identifier name)
    {
        // The enum's values include those of its extensions; a name that exists but is not a
        // constant is unresolved. The result is a value of the enum type.
        var values = ExtendedMembers(enumType);
        if (!values.TryGetValue(name.Name, out var value) || value.Reference.Localize.Tag != Named.Tags.DataConstant) return Unresolved(name);
        Found(name, value);
        return new Value(TypeId.Enum, enumType);
    }

    /// [EventSubscriber(ObjectType::Table, Database::Customer, 'OnAfterModifyEvent', '', false, false)]: the trigger event
    /// of the table or page, or the event (procedure) of another object, that the subscriber subscribes to.
    void Subscriber(Annotation annotation)
    {
        // Only EventSubscriber annotations with at least three list arguments and a string event
        // name are handled; anything else records nothing.
        if (!annotation.identifier.Name.Equals("EventSubscriber", StringComparison.OrdinalIgnoreCase)
            || annotation.arguments is not Expression.ListLiteral { Item1: { Length: >= 3 } arguments }
            || arguments[2] is not Expression.StringLiteral { Item1: var eventName }) return;
        // The publisher is an object literal in the second argument, or an integer id whose kind
        // is the right-hand identifier of the first argument's binary expression, parsed as an
        // ObjectType; otherwise -1.
        var publisher = arguments[1] switch
        {
            Expression.BinaryOp x when ObjectDependencyScan.TryLiteral(x) is { } literal => ResolveObject(symbol, literal.Type, literal.Reference),
            Expression.IntegerLiteral n when arguments[0] is Expression.BinaryOp { Item.Item3: Expression.Identifier kind }
                && Enum.TryParse(kind.Item.Name, true, out ObjectType type) => ResolveObject(symbol, type, Reference.NewId(n.Item1)),
            _ => -1,
        };
        // A non-empty fourth string argument names the field, positioned at its first position, or
        // at the default when it has none.
        var field = arguments.Length > 3 && arguments[3] is Expression.StringLiteral { Item1.Length: > 0 } f
            ? FSharpOption<Identifier>.Some(new Identifier(f.Item1, f.Item2.IsDefaultOrEmpty ? default : f.Item2[0])) : null;
        // E.g. OnAfterModifyEvent gives OnAfterModify; a name without the Event suffix gives an
        // empty trigger, which parses as no trigger event.
        var trigger = eventName.EndsWith("Event", StringComparison.OrdinalIgnoreCase) ? eventName[..^5] : "";
        Decl reference = null;
        // A table or page publisher whose trigger parses names a trigger event; otherwise the
        // event name must be a procedure the publisher itself declares, not one of its extensions.
        if (publisher < 0) { }
        else if (symbols.Object(publisher).ObjectType == ObjectType.Table && Enum.TryParse(trigger, true, out DatabaseTriggerEvent tableEvent))
            reference = Decl.NewDatabaseTriggerEventDeclarationReference(tableEvent, field, publisher);
        else if (symbols.Object(publisher).ObjectType == ObjectType.Page && Enum.TryParse(trigger, true, out PageTriggerEvent pageEvent))
            reference = Decl.NewPageTriggerEventDeclarationReference(pageEvent, field, publisher);
        else if (Scope(nameof(Subscriber), publisher, () => Merge([publisher])).TryGetValue(eventName, out var member) && member.Reference.Localize.Tag == Named.Tags.DataMethod)
            reference = member.Reference;
        // Past the checks above, the annotation name is recorded, unresolved when nothing matched.
        found.Add(new SemanticReference(symbol, annotation.identifier, reference is null ? null : FSharpOption<Decl>.Some(reference)));
    }
}
