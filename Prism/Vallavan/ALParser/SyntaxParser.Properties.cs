/*
 * Parses AL property values, filter conditions, table relations, type declarations and expressions
 * by recursive descent over the token stream, reading from the current token and throwing the
 * result of Fail on unexpected input. Property looks the property's name up in PropertyKinds,
 * turns the kind into a token tag through PropertyTokens, and lets Typed choose the value parser
 * from that tag; names it does not know go to Untyped, which decides from the value's shape.
 * Conditions, filters and table relations are assembled as Sym values passed through Reduce and
 * Header with the P reduction objects. Types and most expressions are built directly as
 * TypeDefinition and Expression values.
 */
using System.Collections.Immutable;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Syntax;
using P = Vallavan.Syntax.Parser;
using T = Vallavan.Syntax.Parser.token.Tags;

namespace Vallavan.ALParser;

// Property values, conditions, table relations, types and expressions.
internal sealed partial class SyntaxParser
{
    // The kind of value of each property this parser knows by name (a T_PROPERTYTYPE_<kind> token); other properties are read by the value's shape.
    static readonly Dictionary<string, string> PropertyKinds = new (string Kind, string Names)[]
    {
        ("BOOLEAN", "AutoIncrement BlankZero Clustered DataPerCompany DelayedInsert DeleteAllowed Extensible InsertAllowed LinksAllowed MaintainSiftIndex MaintainSqlIndex ModifyAllowed MultipleNewLines NotBlank Numeric ProcessingOnly Promoted PromotedIsBig PromotedOnly ReplicateData SaveValues ShowFilter SingleInstance TestTableRelation Unique UseRequestPage ValidateTableRelation Assignable SourceTableTemporary AssignmentCompatibility ShowAsTree FreezeColumn Ellipsis"),
        ("CLIENTSIDEBOOLEANEXPRESSION", "Editable Enabled Visible ShowMandatory HideValue QuickEntry"),
        ("STRINGLITERAL", "Description ObsoleteReason ObsoleteTag APIPublisher APIGroup APIVersion EntityName EntitySetName ContextSensitiveHelpPage Version PublicKeyToken Culture StartupScript RecreateScript RefreshScript HelpLink"),
        ("ENUMLITERAL", "Access DataClassification FieldClass ObsoleteState PageType UsageCategory Subtype TableType ExtendedDatatype Style Importance EventSubscriberInstance Direction Scope PromotedCategory RunPageMode BlankNumbers Compressed Format Encoding DefaultLayout TransactionType TextType"),
        ("INT32LITERAL", "MaxLength Width RequestedHeight RequestedWidth MinimumHeight MinimumWidth MaximumHeight MaximumWidth"),
        ("DECIMALPLACES", "DecimalPlaces"),
        ("LABEL", "Caption ToolTip OptionCaption InstructionalText AboutTitle AboutText RequestFilterHeading AdditionalSearchTerms PromotedActionCategories"),
        ("MULTILANGUAGE", "CaptionML ToolTipML OptionCaptionML InstructionalTextML PromotedActionCategoriesML"),
        ("REFERENCE", "SourceTable LookupPageId DrillDownPageId CardPageId TableNo RoleCenter DataItemTable"),
        ("OBJECTREFERENCE", "RunObject"),
        ("COMMASEPARATEDREFERENCES", "IncludedPermissionSets ExcludedPermissionSets Customizations"),
        ("COMMASEPARATEDFIELDS", "DataCaptionFields DrillDownFields LookupFields SumIndexFields CalcFields RequestFilterFields"),
        ("COMMASEPARATEDENUMLITERALS", "ApplicationArea InherentPermissions InherentEntitlements"),
        ("COMMASEPARATEDSTRINGS", "Scripts StyleSheets Images"),
        ("LITERAL", "InitValue MinValue MaxValue"),
        ("STYLEEXPRESSION", "StyleExpr"),
        ("TEXTEXPRESSION", "CaptionClass"),
        ("MEMBERREFERENCE", "IndentationColumn"),
        ("IMAGE", "Image"),
        ("OPTIONVALUES", "OptionMembers"),
        ("TABLERELATION", "TableRelation"),
        ("CALCFORMULA", "CalcFormula"),
        ("DATAITEMLINK", "DataItemLink"),
        ("TABLEFILTER", "RunPageLink SubPageLink DataItemTableFilter ColumnFilter"),
        ("FILTERS", "Filters"),
        ("TABLEVIEW", "SourceTableView RunPageView DataItemTableView SubPageView"),
        ("ORDERBY", "OrderBy"),
        ("PERMISSION", "Permissions"),
        ("INTERFACEIMPLEMENTATIONS", "DefaultImplementation Implementation"),
    }.SelectMany(k => k.Names.Split(' ').Select(n => (n, k.Kind))).ToDictionary(p => p.n, p => p.Kind, StringComparer.OrdinalIgnoreCase);

    // Lexes a property name as its property-type token: through a surviving LexerHelper action where one is left for the kind.
    static readonly Dictionary<string, FSharpFunc<string, P.token>> PropertyTokens = new()
    {
        ["BOOLEAN"] = global::LexerHelper.BooleanTokenFunc1.Instance, ["STRINGLITERAL"] = global::LexerHelper.StringLiteralTokenFunc1.Instance,
        ["ENUMLITERAL"] = global::LexerHelper.EnumLiteralTokenFunc1.Instance, ["INT32LITERAL"] = global::LexerHelper.Int32LiteralToken1.Instance,
        ["LABEL"] = global::LexerHelper.LabelTokenFunc1.Instance, ["MULTILANGUAGE"] = global::LexerHelper.MultiLanguageTokenFunc1.Instance,
        ["REFERENCE"] = global::LexerHelper.ReferenceTokenFunc.Instance, ["COMMASEPARATEDREFERENCES"] = global::LexerHelper.CommaSeparatedReferencesTokenFunc.Instance,
        ["COMMASEPARATEDFIELDS"] = global::LexerHelper.CommaSeparatedFieldsToken.Instance, ["COMMASEPARATEDSTRINGS"] = global::LexerHelper.CommaSeparatedStringsTokenFunc.Instance,
        ["COMMASEPARATEDIDENTIFIERORLITERAL"] = global::LexerHelper.CommaSeparatedIdentifierOrLiteralToken.Instance, ["LITERAL"] = global::LexerHelper.LiteralToken.Instance,
        ["LITERALORENUMLITERAL"] = global::LexerHelper.LiteralOrEnumLiteralTokenFunc.Instance, ["CLIENTSIDEBOOLEANEXPRESSION"] = global::LexerHelper.ClientSideBooleanExpressionTokenFunc1.Instance,
        ["MEMBERREFERENCE"] = global::LexerHelper.MemberReferenceTokenFunc.Instance, ["PAGEFIELDREFERENCE"] = global::LexerHelper.PageFieldReferenceTokenFunc.Instance,
        ["IMAGE"] = global::LexerHelper.ImageTokenFunc.Instance, ["OPTIONVALUES"] = global::LexerHelper.OptionValuesToken.Instance,
        ["FILTERS"] = global::LexerHelper.FiltersTokenFunc.Instance, ["ORDERBY"] = global::LexerHelper.OrderByToken.Instance,
        ["PERMISSION"] = global::LexerHelper.PermissionToken.Instance, ["INTERFACEIMPLEMENTATIONS"] = global::LexerHelper.InterfaceImplementationsTokenFunc.Instance,
        ["DECIMALPLACES"] = FuncConvert.FromFunc<string, P.token>(P.token.NewT_PROPERTYTYPE_DECIMALPLACES), ["OBJECTREFERENCE"] = FuncConvert.FromFunc<string, P.token>(P.token.NewT_PROPERTYTYPE_OBJECTREFERENCE),
        ["COMMASEPARATEDENUMLITERALS"] = FuncConvert.FromFunc<string, P.token>(P.token.NewT_PROPERTYTYPE_COMMASEPARATEDENUMLITERALS),
        ["STYLEEXPRESSION"] = FuncConvert.FromFunc<string, P.token>(P.token.NewT_PROPERTYTYPE_STYLEEXPRESSION), ["TEXTEXPRESSION"] = FuncConvert.FromFunc<string, P.token>(P.token.NewT_PROPERTYTYPE_TEXTEXPRESSION),
        ["TABLERELATION"] = FuncConvert.FromFunc<string, P.token>(P.token.NewT_PROPERTYTYPE_TABLERELATION), ["CALCFORMULA"] = FuncConvert.FromFunc<string, P.token>(P.token.NewT_PROPERTYTYPE_CALCFORMULA),
        ["DATAITEMLINK"] = FuncConvert.FromFunc<string, P.token>(P.token.NewT_PROPERTYTYPE_DATAITEMLINK), ["TABLEFILTER"] = FuncConvert.FromFunc<string, P.token>(P.token.NewT_PROPERTYTYPE_TABLEFILTER),
        ["TABLEVIEW"] = FuncConvert.FromFunc<string, P.token>(P.token.NewT_PROPERTYTYPE_TABLEVIEW),
    };

    // Name = value;
    Property Property()
    {
        // The name token is kept before Name consumes it, because its raw text is the key for the
        // case-insensitive PropertyKinds lookup.
        var nameToken = Cur;
        var name = Name();
        ExpectSym("=");
        // Every kind listed in PropertyKinds has an entry in PropertyTokens, so the indexer finds
        // a function for any known name. Only the tag of the token that function returns is used,
        // and it selects the branch in Typed.
        var property = PropertyKinds.TryGetValue(nameToken.Text, out var kind) ? Typed(name, PropertyTokens[kind].Invoke(nameToken.Text).Tag) : Untyped(name);
        // The closing semicolon is required after both typed and untyped values, so a value parser
        // must stop right before it.
        ExpectSym(";");
        return property;
    }

    /// <summary>
    /// Parses one or more items joined by the separator. The first item is always parsed, so the
    /// list is never empty. A trailing separator makes item run on whatever token follows it.
    /// </summary>
    FSharpList<TItem> Separated<TItem>(Func<TItem> item, string separator = ",")
    {
        // The first item is read unconditionally. Callers that allow an empty list check for the
        // closing token before calling, as Arguments and the option type do.
        var items = new List<TItem> { item() };
        while (AcceptSym(separator)) items.Add(item());
        return L(items);
    }

    /// <summary>
    /// Only a token of String kind is accepted, and its Text becomes the value.
    /// </summary>
    string StringValue() => Cur.Kind == TokenKind.String ? Take().Text : throw Fail("string expected");
    /// <summary>
    /// Returns true after "true" and false after "false". Any other token throws, so a boolean
    /// property never silently defaults.
    /// </summary>
    bool BoolValue() => Accept("true") || (Accept("false") ? false : throw Fail("true or false expected"));

    /// <summary>
    /// Dispatches on the token tag from Property and parses the value in the form that kind needs,
    /// pairing it with the property name. Any tag not listed falls to the last arm and is parsed as
    /// interface implementations.
    /// </summary>
    Property Typed(Identifier name, int tag) => tag switch
    {
        T.T_PROPERTYTYPE_BOOLEAN => Vallavan.Syntax.Property.NewBooleanProperty(Tuple.Create(name, BoolValue())),
        T.T_PROPERTYTYPE_STRINGLITERAL => Vallavan.Syntax.Property.NewStringLiteralProperty(Tuple.Create(name, StringValue())),
        T.T_PROPERTYTYPE_ENUMLITERAL => Vallavan.Syntax.Property.NewEnumLiteralProperty(Tuple.Create(name, Name())),
        T.T_PROPERTYTYPE_INT32LITERAL => Vallavan.Syntax.Property.NewIntegerProperty(Tuple.Create(name, IntValue())),
        T.T_PROPERTYTYPE_DECIMALPLACES => Vallavan.Syntax.Property.NewDecimalPlacesProperty(Tuple.Create(name, DecimalPlaces())),
        T.T_PROPERTYTYPE_LABEL => Vallavan.Syntax.Property.NewLabelProperty(Tuple.Create(name, Label())),
        T.T_PROPERTYTYPE_MULTILANGUAGE => Vallavan.Syntax.Property.NewMultiLanguageProperty(Tuple.Create(name, Separated(IdentifierEqualsString))),
        T.T_PROPERTYTYPE_REFERENCE => Vallavan.Syntax.Property.NewReferenceProperty(Tuple.Create(name, Ref())),
        T.T_PROPERTYTYPE_OBJECTREFERENCE => Vallavan.Syntax.Property.NewObjectReferenceProperty(Tuple.Create(name, ObjectReferenceValue())),
        T.T_PROPERTYTYPE_COMMASEPARATEDREFERENCES => Vallavan.Syntax.Property.NewCommaSeparatedReferencesProperty(Tuple.Create(name, Separated(Ref))),
        T.T_PROPERTYTYPE_COMMASEPARATEDFIELDS => Vallavan.Syntax.Property.NewCommaSeparatedFieldsProperty(Tuple.Create(name, Separated(Name))),
        T.T_PROPERTYTYPE_COMMASEPARATEDENUMLITERALS => Vallavan.Syntax.Property.NewCommaSeparatedEnumLiteralsProperty(Tuple.Create(name, Separated(Name))),
        T.T_PROPERTYTYPE_COMMASEPARATEDSTRINGS => Vallavan.Syntax.Property.NewCommaSeparatedStringsProperty(Tuple.Create(name, Separated(StringValue))),
        T.T_PROPERTYTYPE_COMMASEPARATEDIDENTIFIERORLITERAL => Vallavan.Syntax.Property.NewCommaSeparatedIdentifierOrLiteralProperty(Tuple.Create(name, Separated(Expr))),
        T.T_PROPERTYTYPE_COMMASEPARATEDIDENTIFIEREQUALSSTRINGLIST => Vallavan.Syntax.Property.NewIdentifierEqualsStringListProperty(Tuple.Create(name, Separated(IdentifierEqualsString))),
        T.T_PROPERTYTYPE_LITERAL => Vallavan.Syntax.Property.NewLiteralProperty(Tuple.Create(name, Expr())),
        T.T_PROPERTYTYPE_LITERALORENUMLITERAL => Vallavan.Syntax.Property.NewLiteralOrEnumLiteralProperty(Tuple.Create(name, Expr())),
        T.T_PROPERTYTYPE_LABELORENUMLITERAL => Vallavan.Syntax.Property.NewLabelOrEnumLiteralProperty(Tuple.Create(name, Expr())),
        T.T_PROPERTYTYPE_CLIENTSIDEBOOLEANEXPRESSION => Vallavan.Syntax.Property.NewClientSideBooleanExpressionProperty(Tuple.Create(name, Expr())),
        T.T_PROPERTYTYPE_INTEGEREXPRESSION => Vallavan.Syntax.Property.NewIntegerExpressionProperty(Tuple.Create(name, Expr())),
        T.T_PROPERTYTYPE_STYLEEXPRESSION => Vallavan.Syntax.Property.NewStyleExpressionProperty(Tuple.Create(name, Expr())),
        T.T_PROPERTYTYPE_TEXTEXPRESSION => Vallavan.Syntax.Property.NewTextExpressionProperty(Tuple.Create(name, Expr())),
        T.T_PROPERTYTYPE_MEMBERREFERENCE => Vallavan.Syntax.Property.NewMemberReferenceProperty(Tuple.Create(name, Expr())),
        T.T_PROPERTYTYPE_PAGEFIELDREFERENCE => Vallavan.Syntax.Property.NewPageFieldReferenceProperty(Tuple.Create(name, Expr())),
        T.T_PROPERTYTYPE_IMAGE => Vallavan.Syntax.Property.NewImageProperty(Tuple.Create(name, Name())),
        T.T_PROPERTYTYPE_OPTIONVALUES => Vallavan.Syntax.Property.NewOptionValuesProperty(Tuple.Create(name, OptionValues())),
        T.T_PROPERTYTYPE_TABLERELATION => Vallavan.Syntax.Property.NewTableRelationProperty(Tuple.Create(name, TableRelations())),
        T.T_PROPERTYTYPE_CALCFORMULA => Vallavan.Syntax.Property.NewCalcFormulaProperty(Tuple.Create(name, CalcFormula())),
        T.T_PROPERTYTYPE_DATAITEMLINK => Vallavan.Syntax.Property.NewDataItemLinkProperty(Tuple.Create(name, ConditionList())),
        T.T_PROPERTYTYPE_FILTERS => Vallavan.Syntax.Property.NewFiltersProperty(Tuple.Create(name, Cur.Is("where") ? (FSharpList<Condition>)Where().Value : ConditionList())),
        T.T_PROPERTYTYPE_TABLEFILTER => Vallavan.Syntax.Property.NewTableFilterProperty(Tuple.Create(name, ConditionList())),
        T.T_PROPERTYTYPE_TABLEVIEW => Vallavan.Syntax.Property.NewTableViewProperty(Tuple.Create(name, TableView())),
        T.T_PROPERTYTYPE_ORDERBY => Vallavan.Syntax.Property.NewOrderByProperty(Tuple.Create(name, ListModule.OfSeq(Separated(OrderByItems).SelectMany(x => x)))),
        T.T_PROPERTYTYPE_PERMISSION => Vallavan.Syntax.Property.NewPermissionProperty(Tuple.Create(name, Separated(Permission))),
        _ => Vallavan.Syntax.Property.NewInterfaceImplementationsProperty(Tuple.Create(name, Separated(InterfaceImplementation))),
    };

    // A property this parser does not know by name: a single value by its kind, else a list of expressions.
    Property Untyped(Identifier name)
    {
        // Untyped properties with a single-token value get a specific kind. Anything longer is
        // parsed as a comma-separated expression list.
        var t = Cur;
        // Looking one token ahead for ";" is how a single-token value is told apart from an
        // expression such as 1 + 2, which has an operator after its first token.
        if (Ahead(1).IsSymbol(";"))
        {
            // The true/false test comes before the IsName test, so that those words become
            // booleans rather than enum literals.
            if (t.Is("true") || t.Is("false")) return Vallavan.Syntax.Property.NewBooleanProperty(Tuple.Create(name, BoolValue()));
            if (t.Kind == TokenKind.Integer) return Vallavan.Syntax.Property.NewIntegerProperty(Tuple.Create(name, IntValue()));
            if (t.Kind == TokenKind.String) return Vallavan.Syntax.Property.NewStringLiteralProperty(Tuple.Create(name, StringValue()));
            if (t.IsName) return Vallavan.Syntax.Property.NewEnumLiteralProperty(Tuple.Create(name, Name()));
        }
        // Reached for multi-token values and for single tokens of other kinds. For example, Foo =
        // 1 + 2; gives a one-element list holding an addition.
        return Vallavan.Syntax.Property.NewCommaSeparatedIdentifierOrLiteralProperty(Tuple.Create(name, Separated(Expr)));
    }

    /// <summary>
    /// Reads min[:max]. "2:5" gives (2, 5), and a lone "2" gives (2, 2).
    /// </summary>
    Tuple<int, int> DecimalPlaces()
    {
        int min = IntValue();
        // Tuple.Create evaluates its arguments left to right, so min is read first. If the colon
        // is accepted but no integer follows, the colon stays consumed and max falls back to min.
        return Tuple.Create(min, AcceptSym(":") && Cur.Kind == TokenKind.Integer ? IntValue() : min);
    }

    // 'text' [, Comment = '…'] [, Locked = true] [, MaxLength = n]
    Tuple<string, FSharpOption<LabelAttributes>> Label()
    {
        // The label text must be a string literal. Attributes may only follow it after a comma.
        string text = StringValue();
        // With no comma, the attributes are None rather than a record of defaults.
        if (!Cur.IsSymbol(",")) return Tuple.Create(text, FSharpOption<LabelAttributes>.None);
        // Defaults used when an attribute is not given: no comment, not locked, no maximum length.
        var (comment, locked, maxLength) = (FSharpOption<string>.None, false, FSharpOption<int>.None);
        // Each comma introduces one Name = value attribute. A repeated attribute overwrites its
        // earlier value.
        while (AcceptSym(","))
        {
            // The attribute word is taken whatever its kind. It is matched against the three known
            // names only after the equals sign has been consumed.
            var attribute = Take(); ExpectSym("=");
            // The three names are tested with Is, and any other word throws. Before throwing, the
            // position is moved back one token.
            if (attribute.Is("comment")) comment = FSharpOption<string>.Some(StringValue());
            else if (attribute.Is("locked")) locked = BoolValue();
            else if (attribute.Is("maxlength")) maxLength = FSharpOption<int>.Some(IntValue());
            else { i--; throw Fail("Comment, Locked or MaxLength expected"); }
        }
        // Locked is false here unless it was set explicitly.
        return Tuple.Create(text, FSharpOption<LabelAttributes>.Some(new LabelAttributes(comment, locked, maxLength)));
    }

    /// <summary>
    /// Parses one Name = 'text' pair. It is used by multilanguage values, textconst types and
    /// identifier-equals-string lists.
    /// </summary>
    IdentifierEqualsString IdentifierEqualsString()
    {
        // Name consumes the identifier and the equals sign is mandatory. The value must then be a
        // string literal.
        var name = Name(); ExpectSym("=");
        // The identifier is always wrapped in Some here, even though the result type allows None.
        return new IdentifierEqualsString(FSharpOption<Identifier>.Some(name), StringValue());
    }

    // A,B,"C D" with empty members (a leading comma) as None.
    FSharpList<FSharpOption<Identifier>> OptionValues() =>
        Separated(() => Cur.IsSymbol(",") || Cur.IsSymbol(";") || Cur.IsSymbol(")") ? FSharpOption<Identifier>.None : FSharpOption<Identifier>.Some(Name()));

    /// <summary>
    /// The word tabledata maps to Table. Other words are parsed case-insensitively as ObjectType
    /// names, and unrecognised words become Implicit rather than failing.
    /// </summary>
    static ObjectType ObjectTypeOf(string word) =>
        word.Equals("tabledata", StringComparison.OrdinalIgnoreCase) ? ObjectType.Table : Enum.TryParse<ObjectType>(word, true, out var type) ? type : ObjectType.Implicit;

    // page "Customer Card", codeunit 80 …
    ObjectReference ObjectReferenceValue() => Cur.IsName ? new ObjectReference(ObjectTypeOf(Take().Text), Ref()) : throw Fail("object type expected");

    // tabledata Customer = RIMD
    Tuple<ObjectReference, string> Permission()
    {
        // The object type and reference come first, then the required equals sign.
        var reference = ObjectReferenceValue(); ExpectSym("=");
        // The permission letters are kept as the raw name text, for example RIMD. They are not
        // split or checked here.
        return Tuple.Create(reference, Cur.IsName ? Take().Text : throw Fail("permissions expected"));
    }

    // "Interface" = "Implementation codeunit"
    Tuple<ObjectReference, ObjectReference> InterfaceImplementation()
    {
        // The left side is always typed as an Interface reference and the right side as a Codeunit
        // reference. No object-type keyword is read for either side.
        var implemented = new ObjectReference(ObjectType.Interface, Ref()); ExpectSym("=");
        return Tuple.Create(implemented, new ObjectReference(ObjectType.Codeunit, Ref()));
    }

    // ascending(a, b) / descending(c): one entry a field.
    FSharpList<Tuple<Identifier, SortDirection>> OrderByItems()
    {
        // A direction keyword is required. Without it the item throws rather than defaulting to
        // ascending.
        var direction = Accept("descending") ? SortDirection.Descending : Accept("ascending") ? SortDirection.Ascending : throw Fail("ascending or descending expected");
        // The field list is dot-free, comma-separated names inside parentheses.
        ExpectSym("("); var fields = Names(","); ExpectSym(")");
        // Each field is paired with the same direction. Typed flattens these per-item lists, so
        // ascending(a, b), descending(c) becomes (a, Ascending), (b, Ascending), (c, Descending).
        return ListModule.OfSeq(fields.Select(f => Tuple.Create(f, direction)));
    }

    // [sorting(fields)] [order(ascending|descending)] [where(conditions)]
    Tuple<FSharpList<Identifier>, FSharpOption<SortDirection>, FSharpList<Condition>> TableView()
    {
        // A clause that does not appear keeps these defaults, so a bare ";" gives no sorting
        // fields, no order and no conditions.
        var (fields, order, conditions) = (FSharpList<Identifier>.Empty, FSharpOption<SortDirection>.None, FSharpList<Condition>.Empty);
        // Clauses may come in any order until the semicolon. A repeated clause replaces the
        // earlier one, and reaching the end of input without ";" throws.
        while (!Cur.IsSymbol(";"))
            if (Accept("sorting")) { ExpectSym("("); fields = Names(","); ExpectSym(")"); }
            else if (Accept("order")) { ExpectSym("("); order = FSharpOption<SortDirection>.Some(Accept("descending") ? SortDirection.Descending : Accept("ascending") ? SortDirection.Ascending : throw Fail("ascending or descending expected")); ExpectSym(")"); }
            else if (Cur.Is("where")) conditions = (FSharpList<Condition>)Where().Value;
            else throw Fail("sorting, order or where expected");
        // The semicolon is left for Property to consume.
        return Tuple.Create(fields, order, conditions);
    }

    // Table relations: [if (conditions)] Table[.Field] [where (conditions)], clauses joined by else.
    FSharpList<TableRelation> TableRelations()
    {
        // The first clause uses TableRelationReduction. Each clause after an else uses a new
        // ElseTableRelationReduction.
        var clauses = new List<TableRelation>();
        do
        {
            // The first token is kept so that an absent if part still has a position to point at.
            var first = Cur;
            // Without if, an empty-conditions Sym is made with the current token as both its start
            // and end.
            var conditions = Cur.Is("if") ? Header(P.IfConditionsReduction.Instance, S(Take()), ParenthesizedConditions()) : new Sym(Reduce(P.NoIfConditionsReduction.Instance), first, first);
            // Table and optional field are read as a dot-separated name list, positioned from its
            // first token.
            var nameFirst = Cur; var names = V(Names("."), nameFirst);
            // Without where, the empty-conditions Sym is placed at the last consumed token.
            var where = Cur.Is("where") ? Where() : new Sym(Reduce(P.NoWhereConditionsReduction.Instance), Prev, Prev);
            clauses.Add((TableRelation)Reduce(clauses.Count == 0 ? P.TableRelationReduction.Instance : new P.ElseTableRelationReduction(), conditions, names, where));
        } while (Accept("else"));
        return L(clauses);
    }

    // sum|count|exist|lookup|average|min|max([-]Table[.Field] [where(conditions)])
    Tuple<Identifier, QualifiedName, FSharpList<Condition>> CalcFormula()
    {
        // A minus before the method name is accepted but not kept in the result.
        AcceptSym("-");
        // The method word, such as sum or lookup, is taken as a plain name and is not checked
        // against the list in the comment.
        var method = Name(); ExpectSym("(");
        // Table and optional field are dot-separated names, kept as a QualifiedName.
        var name = new QualifiedName(ImmutableArray.CreateRange(Names(".")));
        // The where conditions are optional. Without them the list is empty.
        var conditions = Cur.Is("where") ? (FSharpList<Condition>)Where().Value : FSharpList<Condition>.Empty;
        // The closing parenthesis ends the formula. A where clause must therefore come before it.
        ExpectSym(")");
        return Tuple.Create(method, name, conditions);
    }

    /// <summary>
    /// Consumes the where keyword, "(", the conditions or nothing, and ")", all under
    /// WhereConditionsReduction.
    /// </summary>
    Sym Where() => Header(P.WhereConditionsReduction.Instance, S(Take()), S(ExpectSym("(")), ConditionsOrNone(), S(ExpectSym(")")));
    /// <summary>
    /// where() with nothing inside is allowed and gives an empty-conditions reduction at the
    /// closing parenthesis.
    /// </summary>
    Sym ConditionsOrNone() => Cur.IsSymbol(")") ? new Sym(Reduce(P.NoConditionsReduction.Instance), Cur, Cur) : Header(P.ConditionsReduction.Instance, Conditions());
    /// <summary>
    /// The returned Sym keeps the inner value but spans from the opening to the closing
    /// parenthesis.
    /// </summary>
    Sym ParenthesizedConditions() { var open = ExpectSym("("); var inner = ConditionsOrNone(); ExpectSym(")"); return new Sym(inner.Value, open, Prev); }
    /// <summary>
    /// Used where conditions appear bare, without a where keyword, as in DataItemLink and
    /// TableFilter values.
    /// </summary>
    FSharpList<Condition> ConditionList() => (FSharpList<Condition>)Reduce(P.ConditionListReduction.Instance, Conditions());

    /// <summary>
    /// Parses Field = expression, then recurses after each comma. A=const(1),B=field(C) becomes
    /// ConditionAndMore(A..., ",", LastCondition(B...)), so recursion depth grows with the number
    /// of conditions.
    /// </summary>
    Sym Conditions()
    {
        // The first token of the condition is kept so that V can give the whole condition its
        // position.
        var first = Cur;
        // The field name, the equals sign and the condition expression are reduced together as one
        // condition.
        var condition = V(Header(P.ConditionReduction.Instance, NameSym(), S(ExpectSym("=")), ConditionExpressionSym()).Value, first);
        // A trailing comma always leads to another condition. If none follows, the recursive call
        // throws.
        return Cur.IsSymbol(",") ? Header(P.ConditionAndMoreReduction.Instance, condition, S(Take()), Conditions()) : Header(P.LastConditionReduction.Instance, condition);
    }

    // const(value) | filter(filter) | field(name) | upperlimit(field(name)) | filter(field(name)) | upperlimit(filter(field(name))) | item.field
    Sym ConditionExpressionSym()
    {
        // Every branch passes through V with this first token, so the result is positioned at the
        // keyword or name where the expression began.
        var first = Cur;
        // Local helpers that wrap the required parentheses as Syms for the reductions.
        Sym Open() => S(ExpectSym("("));
        Sym Close() => S(ExpectSym(")"));
        // const has three forms: empty, a single name, or a general filter value.
        if (Cur.Is("const"))
        {
            var keyword = S(Take()); var open = Open();
            // const() is allowed and gives EmptyConstConditionReduction. The closing parenthesis
            // is consumed here directly.
            if (Cur.IsSymbol(")")) { Take(); return V(Reduce(P.EmptyConstConditionReduction.Instance, keyword), first); }
            // A lone name followed by ")" is kept as an identifier, as in const(Open).
            if (Cur.IsName && Ahead(1).IsSymbol(")")) return V(Reduce(P.ConstIdentifierConditionReduction.Instance, keyword, open, NameSym(), Close()), first);
            // Everything else goes through FilterValueSym, such as const(10), const('x') or
            // const(-1).
            return V(Reduce(P.ConstConditionReduction.Instance, keyword, open, FilterValueSym(), Close()), first);
        }
        // field(Name) takes exactly one name between the parentheses.
        if (Cur.Is("field")) return V(Reduce(P.FieldConditionReduction.Instance, S(Take()), Open(), NameSym(), Close()), first);
        // filter has two forms, a nested field reference or a filter expression.
        if (Cur.Is("filter"))
        {
            var keyword = S(Take()); var open = Open();
            // Two tokens of lookahead are needed: field followed by "(" is the nested field(Name)
            // form, while a value that merely reads field is parsed as a filter.
            if (Cur.Is("field") && Ahead(1).IsSymbol("(")) return V(Reduce(P.FilterFieldConditionReduction.Instance, keyword, open, S(Take()), Open(), NameSym(), Close(), Close()), first);
            // Any other content is a full filter expression, such as filter(<>0|10..20).
            return V(Reduce(P.FilterConditionReduction.Instance, keyword, open, FilterSym(), Close()), first);
        }
        // upperlimit always wraps a field reference, either directly or inside filter.
        if (Cur.Is("upperlimit"))
        {
            var keyword = S(Take()); var open = Open();
            // The filter(field(Name)) form must close three parentheses. A missing field keyword
            // throws through Expect.
            if (Cur.Is("filter")) return V(Reduce(P.UpperLimitFilterFieldConditionReduction.Instance, keyword, open, S(Take()), Open(), S(Expect("field")), Open(), NameSym(), Close(), Close(), Close()), first);
            // Without filter, the inner part must be field(Name).
            return V(Reduce(P.UpperLimitFieldConditionReduction.Instance, keyword, open, S(Expect("field")), Open(), NameSym(), Close(), Close()), first);
        }
        // A name followed by "." is a data-item field such as Item.No. It is checked after the
        // keywords, so those words take priority.
        if (Cur.IsName && Ahead(1).IsSymbol(".")) return V(Reduce(P.DataItemFieldConditionReduction.Instance, NameSym(), S(Take()), NameSym()), first);
        // Any other shape is rejected.
        throw Fail("const, filter, field or upperlimit expected");
    }

    // A filter: a|b, a&b, <>a, a..b, a.., ..b, (filter).
    Sym FilterSym()
    {
        // The alternative operator | binds more loosely than &. a|b&c groups as a | (b & c), and
        // a|b|c groups as ((a|b)|c).
        var left = FilterAnd();
        while (Cur.IsSymbol("|")) left = Header(P.CompositeFilterReduction.Instance, left, S(Take()), FilterAnd());
        // Both | and & use CompositeFilterReduction. The operator Sym between the operands tells
        // them apart.
        return left;
    }

    /// <summary>
    /// Left-associative chain of &amp; between atoms: a&amp;b&amp;c becomes ((a&amp;b)&amp;c).
    /// </summary>
    Sym FilterAnd()
    {
        // At least one atom is required.
        var left = FilterAtom();
        while (Cur.IsSymbol("&")) left = Header(P.CompositeFilterReduction.Instance, left, S(Take()), FilterAtom());
        // A filter with no & comes back as the atom alone.
        return left;
    }

    /// <summary>
    /// Symbol texts that can begin a filter atom as a prefix operator. The .. prefix gives
    /// open-start ranges such as ..10.
    /// </summary>
    static readonly HashSet<string> FilterOperators = new() { "<", ">", "<=", ">=", "<>", "=", ".." };

    /// <summary>
    /// A parenthesised filter, a prefix operator with its value, a single value, or a range a..,
    /// a..b built from values.
    /// </summary>
    Sym FilterAtom()
    {
        // first is only read here. The atom's position comes from the Header and Sym values built
        // below.
        var first = Cur;
        // Parentheses reset precedence by reparsing a full filter inside them.
        if (Cur.IsSymbol("(")) return Header(P.ParenthesizedFilterReduction.Instance, S(Take()), FilterSym(), S(ExpectSym(")")));
        // Only Symbol-kind tokens are tested against the operator set, so a string that reads "<"
        // is still a value.
        if (Cur.Kind == TokenKind.Symbol && FilterOperators.Contains(Cur.Text))
        {
            // The operator token is consumed and also gives the position of the operator Sym.
            var op = Take();
            // "<", ">" and "<=" are replaced by reductions, while ">=", "<>", "=" and ".." keep
            // their text. For example, ..10 becomes UnaryFilter("..", 10).
            var text = op.Text switch { "<" => Reduce(P.LessThanOperatorReduction.Instance), ">" => Reduce(P.GreaterThanOperatorReduction.Instance), "<=" => Reduce(P.LessOrEqualOperatorReduction.Instance), _ => op.Text };
            // The operand after a prefix operator is a single filter value, not a nested filter.
            return Header(P.UnaryFilterReduction.Instance, new Sym(text, op, op), FilterValueSym());
        }
        // Without a prefix operator, the atom starts with a value.
        var value = FilterValueSym();
        // A value not followed by .. is a plain atomic filter.
        if (!Cur.IsSymbol("..")) return Header(P.AtomicFilterReduction.Instance, value);
        var range = S(Take());
        // If the filter ends right after .., as in 10..) or 10..|, it is a range with no upper
        // end. Otherwise the next value is the upper bound.
        return IsFilterEnd() ? Header(P.RangeFromFilterReduction.Instance, value, range) : Header(P.BinaryFilterReduction.Instance, value, range, FilterValueSym());
    }

    /// <summary>
    /// Tokens that close a filter value: ")" and "," end the enclosing condition, "|" and "&amp;"
    /// join atoms, and End stops at end of input.
    /// </summary>
    bool IsFilterEnd() => Cur.IsSymbol(")") || Cur.IsSymbol("|") || Cur.IsSymbol("&") || Cur.IsSymbol(",") || Cur.Kind == TokenKind.End;

    // A filter value: a literal, name or member, or else the raw text up to the next filter operator (as a string).
    Sym FilterValueSym()
    {
        // The first token of the value is kept for V and for the span of a raw run.
        var first = Cur;
        // Typed literals, names and a leading minus are parsed with Unary, so -5, Item.No and a
        // call all become expressions.
        if (Cur.Kind is TokenKind.String or TokenKind.Integer or TokenKind.Decimal or TokenKind.Date or TokenKind.Time or TokenKind.DateTime || Cur.IsName || Cur.IsSymbol("-"))
            return Header(P.FilterValueReduction.Instance, V(Unary(), first));
        // Other runs are collected as the concatenated texts of their tokens. For example, the
        // tokens *, abc, * become the string *abc*, since names after the first token are also
        // taken.
        var raw = new System.Text.StringBuilder();
        while (!IsFilterEnd() && !Cur.IsSymbol("..")) raw.Append(Take().Text);
        // An empty run, such as a filter that begins with "|", throws instead of producing an
        // empty string.
        if (raw.Length == 0) throw Fail("filter value expected");
        // The raw text becomes a string literal spanning from its first to its last consumed
        // token.
        return V(Expression.NewStringLiteral(raw.ToString(), Span(first, Prev)), first);
    }

    // The type of a variable, parameter, return value or field.
    TypeDefinition Type()
    {
        // first marks the type word, so that Here spans the whole type once all its parts are
        // read.
        var first = Cur;
        // A type must start with a name token. The word is then matched case-insensitively in the
        // switch.
        var word = Cur.IsName ? Take().Text : throw Fail("type expected");
        // Reads the object reference that follows types such as record or page, tagged with the
        // given ObjectType.
        ObjectReference Of(ObjectType type) => new(type, Ref());
        // Optional [n] length. If there is no "[", nothing is consumed and the result is None.
        FSharpOption<int> Length() { if (!AcceptSym("[")) return FSharpOption<int>.None; int n = IntValue(); ExpectSym("]"); return FSharpOption<int>.Some(n); }
        // Spans from the type word to the last consumed token. It is therefore called only after
        // the parts of the type have been read.
        ImmutableArray<Position> Here() => Span(first, Prev);
        switch (word.ToLowerInvariant())
        {
            // array [d1, d2, ...] of ElementType. The element type is parsed recursively, so
            // nested array and list types work.
            case "array":
            {
                ExpectSym("["); var dimensions = Separated(IntValue); ExpectSym("]"); Expect("of");
                var element = Type();
                return TypeDefinition.NewTypeArray(dimensions, element, Here());
            }
            // F# None is represented as null, so code without a length gets 0, while text and
            // secrettext keep None.
            case "code": { var n = Length(); return TypeDefinition.NewTypeCode(n == null ? 0 : n.Value, Here()); }
            case "text": { var n = Length(); return TypeDefinition.NewTypeText(n, Here()); }
            case "secrettext": { var n = Length(); return TypeDefinition.NewTypeSecretText(n, Here()); }
            // temporary is accepted only after the record reference and selects the
            // temporary-record node.
            case "record": { var r = Of(ObjectType.Record); return Accept("temporary") ? TypeDefinition.NewTypeTemporaryRecord(r, Here()) : TypeDefinition.NewTypeRecord(r, Here()); }
            case "codeunit": { var r = Of(ObjectType.Codeunit); return TypeDefinition.NewTypeCodeunit(r, Here()); }
            case "interface": { var r = Of(ObjectType.Interface); return TypeDefinition.NewTypeInterface(r, Here()); }
            case "controladdin": { var r = Of(ObjectType.ControlAddIn); return TypeDefinition.NewTypeControlAddIn(r, Here()); }
            case "page": { var r = Of(ObjectType.Page); return TypeDefinition.NewTypePage(r, Here()); }
            // testpage and testrequestpage reuse the Page and Report object types for their
            // references.
            case "testpage": { var r = Of(ObjectType.Page); return TypeDefinition.NewTypeTestPage(r, Here()); }
            case "testrequestpage": { var r = Of(ObjectType.Report); return TypeDefinition.NewTypeTestRequestPage(r, Here()); }
            case "report": { var r = Of(ObjectType.Report); return TypeDefinition.NewTypeReport(r, Here()); }
            case "xmlport": { var r = Of(ObjectType.XmlPort); return TypeDefinition.NewTypeXmlPort(r, Here()); }
            case "query": { var r = Of(ObjectType.Query); return TypeDefinition.NewTypeQuery(r, Here()); }
            case "enum": { var r = Of(ObjectType.Enum); return TypeDefinition.NewTypeEnum(r, Here()); }
            // A dotnet type keeps only the single name that follows it.
            case "dotnet": { var n = Name(); return TypeDefinition.NewTypeDotNet(n, Here()); }
            // option with no members, followed directly by ";" or ")", gives an empty list.
            // Otherwise members are read as in OptionMembers, so empty members appear as None.
            case "option": { var values = Cur.IsSymbol(";") || Cur.IsSymbol(")") ? FSharpList<FSharpOption<Identifier>>.Empty : OptionValues(); return TypeDefinition.NewTypeOption(values, Here()); }
            // list of [T] and dictionary of [K, V] parse their element types recursively inside
            // the brackets.
            case "list": { Expect("of"); ExpectSym("["); var element = Type(); ExpectSym("]"); return TypeDefinition.NewTypeList(element, Here()); }
            case "dictionary": { Expect("of"); ExpectSym("["); var key = Type(); ExpectSym(","); var value = Type(); ExpectSym("]"); return TypeDefinition.NewTypeDictionary(key, value, Here()); }
            // A label type reuses the property Label parser, text plus optional attributes.
            case "label": { var (text, attributes) = Label(); return TypeDefinition.NewTypeLabel(text, attributes, Here()); }
            // textconst takes one or more Name = 'text' pairs.
            case "textconst": { var texts = Separated(IdentifierEqualsString); return TypeDefinition.NewTypeTextConst(texts, Here()); }
            // Any other word must parse as a TypeId whose ToTypeDefinition gives Some. Otherwise
            // the unknown word is reported.
            default:
                return Enum.TryParse<TypeId>(word, true, out var id) && Vallavan.Syntax.Extensions.ToTypeDefinition(id) is { IsSome: true } simple ? simple.Value : throw Fail($"unknown type '{word}'");
        }
    }

    // Expressions, by AL's operator hierarchy: .. < comparisons and in < + - or < * / div mod and xor < unary < member, ::, call, index.
    Expression Expr() => Binary(0);

    /// <summary>
    /// An empty list is allowed when the closing token comes right away. Otherwise one or more
    /// comma-separated expressions are read.
    /// </summary>
    FSharpList<Expression> Arguments(string close)
    {
        var arguments = Cur.IsSymbol(close) ? FSharpList<Expression>.Empty : Separated(Expr);
        // The closing token is required and consumed in both cases.
        ExpectSym(close);
        return arguments;
    }

    /// <summary>
    /// Returns the operator for the current token only if it belongs to the given precedence level.
    /// null means none, which ends that level's loop in Binary.
    /// </summary>
    BinaryOperator Operator(int level)
    {
        var t = Cur;
        // Symbols are matched as written and identifiers are lowercased, so AND and Div are
        // keywords too. Other token kinds map to "" and never match.
        string s = t.Kind == TokenKind.Symbol ? t.Text : t.Kind == TokenKind.Identifier ? t.Text.ToLowerInvariant() : "";
        return (level, s) switch
        {
            (0, "..") => BinaryOperator.Range,
            (1, "=") => BinaryOperator.Equal, (1, "<>") => BinaryOperator.NotEqual, (1, "<") => BinaryOperator.Less, (1, "<=") => BinaryOperator.LessOrEqual,
            (1, ">") => BinaryOperator.Greater, (1, ">=") => BinaryOperator.GreaterOrEqual, (1, "in") => BinaryOperator.In, (1, "is") => BinaryOperator.Is, (1, "as") => BinaryOperator.As,
            (2, "+") => BinaryOperator.Add, (2, "-") => BinaryOperator.Subtract, (2, "or") => BinaryOperator.Or,
            (3, "*") => BinaryOperator.Multiply, (3, "/") => BinaryOperator.Divide, (3, "div") => BinaryOperator.IntegerDivide, (3, "mod") => BinaryOperator.Modulo,
            (3, "and") => BinaryOperator.And, (3, "xor") => BinaryOperator.Xor,
            _ => null,
        };
    }

    /// <summary>
    /// Each level parses the next-higher level for its operands, then loops while its own operators
    /// follow. This makes every level left-associative: a - b - c is (a - b) - c, and a + b * c is
    /// a + (b * c).
    /// </summary>
    Expression Binary(int level)
    {
        // Level 4 is the bottom of the hierarchy and goes to unary parsing.
        if (level == 4) return Unary();
        var left = Binary(level + 1);
        for (var op = Operator(level); op != null; op = Operator(level))
        {
            // The operator token is consumed before the right operand is parsed and becomes the
            // node's position.
            var opToken = Take();
            left = Expression.NewBinaryOp((left, op, Binary(level + 1), ImmutableArray.Create(Rel(opToken))));
        }
        return left;
    }

    /// <summary>
    /// Prefix operators recurse into Unary, so - -x and not not x nest. Postfix applies only to the
    /// primary, so -a.b is the negation of a.b.
    /// </summary>
    Expression Unary()
    {
        var first = Cur;
        // Minus goes through NegationReduction, with its operand positioned from the operand's
        // first token.
        if (Cur.IsSymbol("-")) { var minus = S(Take()); var operandFirst = Cur; return (Expression)Reduce(P.NegationReduction.Instance, minus, V(Unary(), operandFirst)); }
        if (Cur.IsSymbol("+") || Cur.Is("not"))
        {
            var op = Take();
            // + gives Positive and not gives Not, each positioned at the operator token.
            return Expression.NewUnaryOp((op.IsSymbol("+") ? UnaryOperator.Positive : UnaryOperator.Not, Unary(), ImmutableArray.Create(Rel(op))));
        }
        return Postfix(Primary(), first);
    }

    /// <summary>
    /// Applies postfix operations left to right until none follows. Rec.Get(1)[2] becomes
    /// Index(Call(MemberAccess(Rec, Get), [1]), [2]).
    /// </summary>
    Expression Postfix(Expression e, Token first)
    {
        // The loop returns only when the current token starts none of the postfix forms.
        while (true)
            if (Cur.IsSymbol(".") && Ahead(1).IsName) e = (Expression)Reduce(P.MemberAccessReduction.Instance, V(e, first), S(Take()), NameSym());
            else if (Cur.IsSymbol("::") && e is Expression.Identifier left && Ahead(1).IsName) e = (Expression)Reduce(P.NamespaceQualifiedIdentifierReduction.Instance, V(left.Item, first), S(Take()), NameSym());
            else if (Cur.IsSymbol("::")) { var op = Take(); e = Expression.NewBinaryOp((e, BinaryOperator.Namespace, Expression.NewIdentifier(Name()), ImmutableArray.Create(Rel(op)))); }
            else if (Cur.IsSymbol("(")) { var open = Take(); e = Expression.NewCall(e, Arguments(")"), Span(open, Prev)); }
            else if (Cur.IsSymbol("[")) { var open = Take(); e = Expression.NewIndex(e, Arguments("]"), Span(open, Prev)); }
            else return e;
    }

    /// <summary>
    /// Reads a literal, boolean, identifier, parenthesised expression or list literal, positioned
    /// at its first token.
    /// </summary>
    Expression Primary()
    {
        // t is kept because the literal cases advance the position with i++ before Here is
        // evaluated.
        var t = Cur;
        ImmutableArray<Position> Here() => ImmutableArray.Create(Rel(t));
        switch (t.Kind)
        {
            // An integer that does not fit in int is kept as a decimal literal instead of failing.
            case TokenKind.Integer: i++; return int.TryParse(t.Text, out int n) ? Expression.NewIntegerLiteral(n, Here()) : Expression.NewDecimalLiteral(decimal.Parse(t.Text), Here());
            // Decimal text is parsed with the invariant culture, so "." is always the decimal
            // point.
            case TokenKind.Decimal: i++; return Expression.NewDecimalLiteral(decimal.Parse(t.Text, System.Globalization.CultureInfo.InvariantCulture), Here());
            case TokenKind.String: i++; return Expression.NewStringLiteral(t.Text, Here());
            case TokenKind.Date: i++; return Expression.NewDateLiteral(t.Text, Here());
            case TokenKind.Time: i++; return Expression.NewTimeLiteral(t.Text, Here());
            case TokenKind.DateTime: i++; return Expression.NewDateTimeLiteral(t.Text, Here());
        }
        // true and false are tested before IsName, so that they become booleans rather than
        // identifiers.
        if (t.Is("true") || t.Is("false")) { i++; return Expression.NewBooleanLiteral(t.Is("true"), Here()); }
        if (t.IsName) return Expression.NewIdentifier(Name());
        // Parentheses only group: the inner expression is returned without a wrapper node.
        if (AcceptSym("(")) { var e = Expr(); ExpectSym(")"); return e; }
        // [a, b] is a list literal spanning from "[" to "]". [] gives an empty list.
        if (AcceptSym("[")) return Expression.NewListLiteral(Arguments("]"), Span(t, Prev));
        // A token that starts no expression, such as ")" or ";", ends parsing with an error.
        throw Fail("expression expected");
    }
}
