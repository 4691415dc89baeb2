/*
 * Turns the token list into namespace, using and object declarations by recursive descent, with
 * the index i as the only cursor that Cur, Take, Accept and Expect read and advance. ParseFile
 * loops over top-level declarations; when one fails it records the errors and Recover moves i to
 * the next object keyword outside braces. Object reads a header, Body fills a Members instance,
 * and the object node is assembled from the parts that kind has. Where a parser reduction action
 * fits, it is invoked with a RuleState over Sym values, all sharing the one store dictionary.
 */
using System.Collections.Immutable;
using FSharp.Text.Parsing;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.ALParser.Common;
using Vallavan.Syntax;
using P = Vallavan.Syntax.Parser;

namespace Vallavan.ALParser;

// The recursive-descent AL parser: namespace and usings, object headers, properties, fields, keys, field groups, enum values,
// var sections and procedure/trigger/event declarations (their bodies in SyntaxParser.Code.cs, the nested page, report, query
// and xmlport sections in SyntaxParser.Sections.cs). Nodes are built through the surviving reduction actions where one matches the rule.
internal sealed partial class SyntaxParser
{
    /// <summary>
    /// Only Recover uses this set, to find where the next top-level declaration may begin.
    /// </summary>
    static readonly HashSet<string> ObjectKeywords = new(StringComparer.OrdinalIgnoreCase)
    {
        "namespace", "using", "table", "tableextension", "page", "pageextension", "pagecustomization", "report", "reportextension", "codeunit",
        "xmlport", "query", "controladdin", "enum", "enumextension", "profile", "profileextension", "permissionset", "permissionsetextension",
        "entitlement", "dotnet", "interface",
    };
    /// <summary>
    /// Member sends these keywords to Section when '{' follows them; requestpage falls to Section's
    /// default case.
    /// </summary>
    static readonly HashSet<string> Sections = new(StringComparer.OrdinalIgnoreCase) { "layout", "actions", "views", "dataset", "requestpage", "labels", "rendering", "schema", "elements" };

    readonly List<Token> toks;
    /// <summary>
    /// Passed to every RuleState built here, so all reduction actions and position lookups see the
    /// same store.
    /// </summary>
    readonly Dictionary<string, object> store = new();
    /// <summary>
    /// Index of the current token; ParseFile and Take rely on the list ending with an End token, so
    /// toks[i] stays in range.
    /// </summary>
    int i;
    public NamespaceName Namespace;
    public readonly List<NamespaceName> Usings = new();
    public readonly List<AlObject> Objects = new();
    public readonly List<IParseError> Errors = new();

    public SyntaxParser(List<Token> tokens) { toks = tokens; }

    Token Cur => toks[i];
    Token Prev => toks[i - 1];
    /// <summary>
    /// Clamps to the last token, so lookahead past the end returns the final token instead of
    /// throwing.
    /// </summary>
    Token Ahead(int k) => toks[Math.Min(i + k, toks.Count - 1)];
    /// <summary>
    /// Never moves past End, so repeated reads at the end keep returning it.
    /// </summary>
    Token Take() { var t = toks[i]; if (t.Kind != TokenKind.End) i++; return t; }
    /// <summary>
    /// Advances only on a match and leaves i unchanged otherwise.
    /// </summary>
    bool Accept(string keyword) { if (!Cur.Is(keyword)) return false; i++; return true; }
    bool AcceptSym(string symbol) { if (!Cur.IsSymbol(symbol)) return false; i++; return true; }
    Token Expect(string keyword) => Cur.Is(keyword) ? Take() : throw Fail($"'{keyword}' expected");
    Token ExpectSym(string symbol) => Cur.IsSymbol(symbol) ? Take() : throw Fail($"'{symbol}' expected");

    // Raises the syntax error at the current token through the parser's error function (Parser.parse_error_rich).
    Exception Fail(string message)
    {
        // An example message is "';' expected, found 'begin'", or "… found end of file" at the End
        // token.
        string found = Cur.Kind == TokenKind.End ? "end of file" : $"'{Cur.Text}'";
        P.parse_error_rich<P.token, object>().Value.Invoke(new ParseErrorContext<P.token>(new RuleState(store, new[] { S(Cur) }), $"{message}, found {found}"));
        // Callers write throw Fail(…); this exception is thrown only when the error function
        // returns instead of raising its own.
        return new InvalidOperationException(message);
    }

    /// <summary>
    /// A terminal symbol: the token text as value, with the token as both first and last.
    /// </summary>
    static Sym S(Token t) => new(t.Text, t, t);
    /// <summary>
    /// A derived symbol spanning from first through Prev, so it must be built after its value is
    /// parsed.
    /// </summary>
    Sym V(object value, Token first) => new(value, first, Prev);
    /// <summary>
    /// Runs a reduction action over the given symbols as if its rule had matched them.
    /// </summary>
    object Reduce(FSharpFunc<IParseState, object> action, params Sym[] symbols) => action.Invoke(new RuleState(store, symbols));
    /// <summary>
    /// Rel and Abs both compute a token's position through the TokenPosition helper, Abs through
    /// its absolute form; object end positions use Abs on the closing brace.
    /// </summary>
    Position Rel(Token t) => ParserHelper.TokenPosition.Of(1, "", new RuleState(store, new[] { S(t) }));
    Position Abs(Token t) => ParserHelper.TokenPosition.OfAbsolute(1, "LastTokenAbsolute", new RuleState(store, new[] { S(t) }));
    /// <summary>
    /// Two positions: one for the start token and one for the end token.
    /// </summary>
    ImmutableArray<Position> Span(Token first, Token last) => ImmutableArray.Create(Rel(first), Rel(last));
    static FSharpList<T> L<T>(IEnumerable<T> items) => ListModule.OfSeq(items);

    public void ParseFile()
    {
        while (Cur.Kind != TokenKind.End)
        {
            // The declaration's first index is remembered so Recover restarts after it. Only
            // AlParseException is caught: its errors are added to Errors and the loop continues.
            int start = i;
            try
            {
                // A later namespace declaration replaces an earlier one, while usings accumulate.
                if (Accept("namespace")) { Namespace = NamespaceNameOf(); ExpectSym(";"); }
                else if (Accept("using")) { Usings.Add(NamespaceNameOf()); ExpectSym(";"); }
                else Objects.Add(Object());
            }
            catch (AlParseException e) { Errors.AddRange(e.ParseErrors); Recover(start); }
        }
    }

    // After an error: on to the next object keyword outside braces.
    void Recover(int start)
    {
        // Starting one past the failed declaration's first token keeps that keyword from being
        // found again, so the loop always advances. Braces are counted so keywords inside a body
        // are skipped. After an error in table 1 X { … }, i stops at the next object keyword past
        // its closing brace, or at End.
        int depth = 0;
        for (i = start + 1; Cur.Kind != TokenKind.End; i++)
            if (Cur.IsSymbol("{")) depth++;
            else if (Cur.IsSymbol("}")) depth--;
            else if (depth <= 0 && Cur.Kind == TokenKind.Identifier && ObjectKeywords.Contains(Cur.Text)) return;
    }

    NamespaceName NamespaceNameOf()
    {
        // Each segment is read by Name, so keywords are allowed; a.b.c gives three segments.
        var segments = new List<NamespaceNameSegment> { new(Name().Name) };
        while (AcceptSym(".")) segments.Add(new(Name().Name));
        return new NamespaceName(segments.ToImmutableArray());
    }

    // A name: an identifier, a "quoted identifier", or a keyword (through its surviving keyword-as-identifier action).
    Identifier Name()
    {
        var t = Cur;
        if (!t.IsName) throw Fail("name expected");
        i++;
        // An identifier token whose TokenName has an entry in KeywordIdentifiers.ByToken is built
        // by that reduction action. Quoted identifiers and other names become a plain Identifier
        // at the token's relative position.
        return t.Kind == TokenKind.Identifier && KeywordIdentifiers.ByToken.TryGetValue(TokenName(t.Text), out var action)
            ? (Identifier)Reduce(action, S(t)) : new Identifier(t.Text, Rel(t));
    }

    /// <summary>
    /// Words listed in PropertyKinds become T_PROPERTYTYPE_ plus their kind; any other word is
    /// upper-cased after T_, so begin gives T_BEGIN.
    /// </summary>
    static string TokenName(string word) => PropertyKinds.TryGetValue(word, out var kind) ? "T_PROPERTYTYPE_" + kind : "T_" + word.ToUpperInvariant();

    int IntValue()
    {
        // For -7, AcceptSym consumes '-' and 7 is then negated. The digits are parsed before the
        // sign, so digits above int.MaxValue fail as out of range even when negative.
        bool negative = AcceptSym("-");
        var t = Cur.Kind == TokenKind.Integer ? Take() : throw Fail("number expected");
        return int.TryParse(t.Text, out int n) ? (negative ? -n : n) : throw Fail("number out of range");
    }

    /// <summary>
    /// These helpers wrap a parsed value with its token span so it can be passed to reduction
    /// actions.
    /// </summary>
    Sym IntSym() { var first = Cur; return V(IntValue(), first); }
    Sym NameSym() { var first = Cur; return V(Name(), first); }
    Sym RefSym() { var first = Cur; return V(Ref(), first); }

    // An object reference: its number, or its (possibly namespace-qualified) name.
    Reference Ref()
    {
        // A number becomes an id; otherwise dotted names are joined, so A.B gives "A.B". A '.' is
        // consumed only when a name follows it, leaving a trailing '.' for the caller.
        if (Cur.Kind == TokenKind.Integer) return Reference.NewId(IntValue());
        var parts = new List<string> { Name().Name };
        while (Cur.IsSymbol(".") && Ahead(1).IsName) { i++; parts.Add(Name().Name); }
        return Reference.NewName(string.Join(".", parts));
    }

    Sym RefListSym()
    {
        // Comma-separated references, as after implements or extends; at least one is required.
        var first = Cur; var refs = new List<Reference> { Ref() };
        while (AcceptSym(",")) refs.Add(Ref());
        return V(L(refs), first);
    }

    /// <summary>
    /// Reduces a header rule and spans from the first symbol's first token to the last symbol's
    /// last token.
    /// </summary>
    Sym Header(FSharpFunc<IParseState, object> action, params Sym[] symbols) => new(Reduce(action, symbols), symbols[0].First, symbols[^1].Last);
    /// <summary>
    /// keyword number name, e.g. table 18 Customer.
    /// </summary>
    Sym Numbered(FSharpFunc<IParseState, object> action) => Header(action, S(Take()), IntSym(), NameSym());
    /// <summary>
    /// keyword number name extends target.
    /// </summary>
    Sym NumberedExtension(FSharpFunc<IParseState, object> action) => Header(action, S(Take()), IntSym(), NameSym(), S(Expect("extends")), RefSym());
    Sym Unnumbered(FSharpFunc<IParseState, object> action) => Header(action, S(Take()), NameSym());
    /// <summary>
    /// keyword name word target, where word is customizes or extends.
    /// </summary>
    Sym UnnumberedExtension(FSharpFunc<IParseState, object> action, string keyword) => Header(action, S(Take()), NameSym(), S(Expect(keyword)), RefSym());
    /// <summary>
    /// Without implements no token is read, so the empty reduction's symbol spans Prev alone.
    /// </summary>
    Sym Implements() => Cur.Is("implements") ? Header(P.ImplementsReduction.Instance, S(Take()), RefListSym()) : new(Reduce(P.EmptyImplementsReduction.Instance), Prev, Prev);

    /// <summary>
    /// Feeds a rule of four symbols: the header, '{', the body value spanning both braces, and '}'.
    /// </summary>
    T Reduce<T>(FSharpFunc<IParseState, object> action, Sym header, Members m, object body) => (T)Reduce(action, header, S(m.Open), new Sym(body, m.Open, m.Close), S(m.Close));

    /// <summary>
    /// Table, tableextension, page, pageextension, codeunit and interface go fully through
    /// reduction actions. The other kinds take the header's value tuple apart and build the node
    /// directly with AlObject constructors.
    /// </summary>
    AlObject Object()
    {
        switch (Cur.Text.ToLowerInvariant())
        {
            case "table": { var h = Numbered(P.NumberedHeaderReduction1.Instance); var m = Body(); return Reduce<AlObject>(P.TableReduction.Instance, h, m, Tuple.Create(m.Properties, m.Fields, m.Keys, m.FieldGroups, m.Code)); }
            case "tableextension": { var h = NumberedExtension(P.NumberedExtensionHeaderReduction1.Instance); var m = Body(); return Reduce<AlObject>(P.TableExtensionReduction.Instance, h, m, Tuple.Create(m.Properties, m.Fields, m.Keys, m.FieldGroups, m.Code)); }
            case "page": { var h = Numbered(P.NumberedHeaderReduction2.Instance); var m = Body(); return Reduce<AlObject>(P.PageReduction.Instance, h, m, Tuple.Create(m.Properties, m.Layout, m.Actions, m.Views, m.Code)); }
            // Extension bodies use Body(true), so layout, actions and views hold change lists
            // rather than definitions.
            case "pageextension": { var h = NumberedExtension(P.NumberedExtensionHeaderReduction2.Instance); var m = Body(true); return Reduce<AlObject>(P.PageExtensionReduction.Instance, h, m, Tuple.Create(m.Properties, m.ExtensionLayout, m.ExtensionActions, m.ExtensionViews, m.Code)); }
            case "codeunit": { var h = Header(P.NumberedImplementingHeaderReduction.Instance, S(Take()), IntSym(), NameSym(), Implements()); var m = Body(); return Reduce<AlObject>(P.CodeunitReduction.Instance, h, m, Tuple.Create(m.Properties, m.Code)); }
            case "interface":
            {
                var header = Unnumbered(P.UnnumberedHeaderReduction1.Instance);
                // The header value is unpacked into name and start position so the extends list
                // can be placed between them.
                var (name, start) = (Tuple<Identifier, Position>)header.Value;
                // Both branches yield an F# list of object references, cast on the next line.
                var extends = Cur.Is("extends") ? Reduce(P.ExtendsReduction.Instance, S(Take()), RefListSym()) : Reduce(P.EmptyImplementsReduction.Instance);
                // The rebuilt header spans from the keyword to the last token read, including any
                // extends list.
                var h = new Sym(Tuple.Create(name, (FSharpList<ObjectReference>)extends, start), header.First, Prev);
                var m = Body();
                return Reduce<AlObject>(P.InterfaceReduction.Instance, h, m, Tuple.Create(m.Properties, m.Procedures));
            }
            case "pagecustomization":
            {
                // A pagecustomization names its target page after customizes.
                var (name, reference, start) = (Tuple<Identifier, Reference, Position>)UnnumberedExtension(P.UnnumberedExtensionHeaderReduction1.Instance, "customizes").Value;
                var m = Body(true);
                return AlObject.NewPageCustomization(name.Name, new ObjectReference(ObjectType.Page, reference), Tuple.Create(m.Properties, m.ExtensionLayout, m.ExtensionActions, m.ExtensionViews), AlPositions.Of(start, Abs(m.Close)));
            }
            case "report":
            {
                // Kinds built directly end their span at the absolute position of the body's
                // closing brace.
                var (id, name, start) = (Tuple<int, Identifier, Position>)Numbered(P.NumberedHeaderReduction3.Instance).Value; var m = Body();
                return AlObject.NewReport(id, name.Name, Tuple.Create(m.Properties, m.Dataset, m.RequestPage, m.Labels, m.Rendering, m.Code), AlPositions.Of(start, Abs(m.Close)));
            }
            case "reportextension":
            {
                var (id, name, reference, start) = (Tuple<int, Identifier, Reference, Position>)NumberedExtension(P.NumberedExtensionHeaderReduction3.Instance).Value; var m = Body(true);
                return AlObject.NewReportExtension(id, name.Name, new ObjectReference(ObjectType.Report, reference), Tuple.Create(m.Properties, m.DatasetChanges, m.RequestPage, m.Labels, m.Rendering, m.Code), AlPositions.Of(start, Abs(m.Close)));
            }
            case "xmlport":
            {
                var (id, name, start) = (Tuple<int, Identifier, Position>)Numbered(P.NumberedHeaderReduction4.Instance).Value; var m = Body();
                return AlObject.NewXmlPort(id, name.Name, Tuple.Create(m.Properties, m.Schema, m.RequestPage, m.Code), AlPositions.Of(start, Abs(m.Close)));
            }
            case "query":
            {
                var (id, name, start) = (Tuple<int, Identifier, Position>)Numbered(P.NumberedHeaderReduction5.Instance).Value; var m = Body();
                return AlObject.NewQuery(id, name.Name, Tuple.Create(m.Properties, m.Elements, m.Code), AlPositions.Of(start, Abs(m.Close)));
            }
            case "enum":
            {
                var (id, name, implements, start) = (Tuple<int, Identifier, FSharpList<ObjectReference>, Position>)Header(P.NumberedImplementingHeaderReduction.Instance, S(Take()), IntSym(), NameSym(), Implements()).Value; var m = Body();
                // Enum values collected in Members.Values are turned into an F# list here.
                return AlObject.NewEnum(id, name.Name, implements, Tuple.Create(m.Properties, L(m.Values)), AlPositions.Of(start, Abs(m.Close)));
            }
            case "enumextension":
            {
                var (id, name, reference, start) = (Tuple<int, Identifier, Reference, Position>)NumberedExtension(P.NumberedExtensionHeaderReduction4.Instance).Value; var m = Body();
                return AlObject.NewEnumExtension(id, name.Name, new ObjectReference(ObjectType.Enum, reference), Tuple.Create(m.Properties, L(m.Values)), AlPositions.Of(start, Abs(m.Close)));
            }
            case "permissionset":
            {
                var (id, name, start) = (Tuple<int, Identifier, Position>)Numbered(P.NumberedHeaderReduction5.Instance).Value; var m = Body();
                return AlObject.NewPermissionSet(id, name.Name, m.Properties, AlPositions.Of(start, Abs(m.Close)));
            }
            case "permissionsetextension":
            {
                var (id, name, reference, start) = (Tuple<int, Identifier, Reference, Position>)NumberedExtension(P.NumberedExtensionHeaderReduction4.Instance).Value; var m = Body();
                return AlObject.NewPermissionSetExtension(id, name.Name, new ObjectReference(ObjectType.PermissionSet, reference), m.Properties, AlPositions.Of(start, Abs(m.Close)));
            }
            case "controladdin":
            {
                var (name, start) = (Tuple<Identifier, Position>)Unnumbered(P.UnnumberedHeaderReduction2.Instance).Value; var m = Body();
                return AlObject.NewControlAddIn(name.Name, Tuple.Create(m.Properties, m.Events, m.Procedures), AlPositions.Of(start, Abs(m.Close)));
            }
            case "profile":
            {
                var (name, start) = (Tuple<Identifier, Position>)Unnumbered(P.UnnumberedHeaderReduction3.Instance).Value; var m = Body();
                return AlObject.NewProfile(name.Name, m.Properties, AlPositions.Of(start, Abs(m.Close)));
            }
            case "profileextension":
            {
                var (name, reference, start) = (Tuple<Identifier, Reference, Position>)UnnumberedExtension(P.UnnumberedExtensionHeaderReduction2.Instance, "extends").Value; var m = Body();
                return AlObject.NewProfileExtension(name.Name, new ObjectReference(ObjectType.Profile, reference), m.Properties, AlPositions.Of(start, Abs(m.Close)));
            }
            case "entitlement":
            {
                var (name, start) = (Tuple<Identifier, Position>)Unnumbered(P.UnnumberedHeaderReduction3.Instance).Value; var m = Body();
                return AlObject.NewEntitlement(name.Name, m.Properties, AlPositions.Of(start, Abs(m.Close)));
            }
            case "dotnet":
            {
                // dotnet has no name; its keyword position alone starts the span.
                var start = (Position)Reduce(P.KeywordPositionReduction.Instance, S(Take())); var m = Body();
                return AlObject.NewDotNet(L(m.Assemblies), AlPositions.Of(start, Abs(m.Close)));
            }
            default: throw Fail("object declaration expected");
        }
    }

    // What an object body holds; the parts an object kind does not have are left unused. An extension's sections hold changes.
    sealed class Members
    {
        /// <summary>
        /// Set by Body and read by Section to choose the change parsers.
        /// </summary>
        public bool Extension;
        /// <summary>
        /// The braces of the object body.
        /// </summary>
        public Token Open, Close;
        public ImmutableArray<Position> Positions;
        public readonly List<Property> PropertyList = new();
        public readonly List<VariableDeclarations> Variables = new();
        public readonly List<ProcedureDeclaration> ProcedureList = new();
        public readonly List<EventDeclaration> EventList = new();
        public readonly List<EnumValue> Values = new();
        public readonly List<DotNetAssembly> Assemblies = new();
        /// <summary>
        /// These defaults stand for absent sections; Member replaces them when the section appears,
        /// so a second occurrence replaces the first.
        /// </summary>
        public Fields Fields = new(FSharpList<Field>.Empty, ImmutableArray<Position>.Empty);
        public Keys Keys = new(FSharpList<Key>.Empty, ImmutableArray<Position>.Empty);
        public FSharpOption<FieldGroups> FieldGroups = FSharpOption<FieldGroups>.None;
        public FSharpOption<PageLayout> Layout = FSharpOption<PageLayout>.None;
        public FSharpOption<PageActions> Actions = FSharpOption<PageActions>.None;
        public FSharpOption<PageViews> Views = FSharpOption<PageViews>.None;
        public FSharpOption<PageExtensionLayout> ExtensionLayout = FSharpOption<PageExtensionLayout>.None;
        public FSharpOption<PageExtensionActions> ExtensionActions = FSharpOption<PageExtensionActions>.None;
        public FSharpOption<PageExtensionViews> ExtensionViews = FSharpOption<PageExtensionViews>.None;
        public FSharpOption<RequestPage> RequestPage = FSharpOption<RequestPage>.None;
        public FSharpList<ReportDataItemElement> Dataset = FSharpList<ReportDataItemElement>.Empty;
        public FSharpList<ReportDataItemChange> DatasetChanges = FSharpList<ReportDataItemChange>.Empty;
        public FSharpList<ReportLabel> Labels = FSharpList<ReportLabel>.Empty;
        public FSharpList<ReportLayout> Rendering = FSharpList<ReportLayout>.Empty;
        public FSharpList<XmlPortNode> Schema = FSharpList<XmlPortNode>.Empty;
        public FSharpList<QueryElement> Elements = FSharpList<QueryElement>.Empty;

        /// <summary>
        /// Computed on each access from the list collected so far.
        /// </summary>
        public Property Properties => Vallavan.Syntax.Property.NewProperties(L(PropertyList));
        public ProcedureDeclaration Procedures => ProcedureDeclaration.NewDeclarations(L(ProcedureList));
        public EventDeclaration Events => EventDeclaration.NewDeclarations(L(EventList));
        /// <summary>
        /// The code part shared by several object kinds: variables, procedures, events and the
        /// body's span.
        /// </summary>
        public Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>> Code => Tuple.Create(L(Variables), Procedures, Events, Positions);
    }

    Members Body(bool extension = false)
    {
        // Member runs until '}' is current; at End it throws, so the loop cannot run past the
        // tokens.
        var m = new Members { Extension = extension, Open = ExpectSym("{") };
        while (!Cur.IsSymbol("}")) Member(m);
        // Take consumes the '}' and keeps it for the body span and the end position.
        m.Close = Take();
        m.Positions = Span(m.Open, m.Close);
        return m;
    }

    void Member(Members m)
    {
        var t = Cur;
        // Looks past attributes without consuming them, so the procedure or event parser still
        // reads its own attributes.
        int j = AfterAttributes(i);
        var u = toks[j];
        // A modifier counts only before procedure; protected var is left for VarSection below.
        bool scoped = (u.Is("local") || u.Is("internal") || u.Is("protected")) && toks[j + 1].Is("procedure");
        if (u.Is("procedure") || u.Is("trigger") || scoped) m.ProcedureList.Add(Procedure());
        else if (u.Is("event")) m.EventList.Add(Event());
        else if (j > i) throw Fail("procedure expected after attributes");
        else if (t.Is("var") || (t.Is("protected") && Ahead(1).Is("var"))) m.Variables.Add(VarSection());
        else if (t.Is("fields") && Ahead(1).IsSymbol("{")) m.Fields = new Fields(Items(Field, out var p), p);
        else if (t.Is("keys") && Ahead(1).IsSymbol("{")) m.Keys = new Keys(Items(Key, out var p), p);
        else if (t.Is("fieldgroups") && Ahead(1).IsSymbol("{")) m.FieldGroups = FSharpOption<FieldGroups>.Some(new FieldGroups(Items(FieldGroup, out var p), p));
        else if (t.Is("value") && Ahead(1).IsSymbol("(")) m.Values.Add(EnumValue());
        else if (t.Is("assembly") && Ahead(1).IsSymbol("(")) m.Assemblies.Add(Assembly());
        else if (t.Kind == TokenKind.Identifier && Sections.Contains(t.Text) && Ahead(1).IsSymbol("{")) Section(m);
        else if (t.IsName && Ahead(1).IsSymbol("=")) m.PropertyList.Add(Property());
        else throw Fail(t.Kind == TokenKind.End ? "'}' expected" : "property, section, variable or procedure expected");
    }

    // keyword { item … }: the items and the positions of the keyword and the closing brace.
    FSharpList<T> Items<T>(Func<T> item, out ImmutableArray<Position> positions)
    {
        // Consumes the section keyword; the span runs from it to the closing brace.
        var first = Take(); var items = Braced(item);
        positions = Span(first, Prev);
        return items;
    }

    // { properties and triggers } of a field, key, field group or enum value (optional).
    (Property, ProcedureDeclaration) ElementBody()
    {
        // Element without a child parser: no nested elements, only properties and triggers.
        var (properties, triggers, _) = Element<object>(null);
        return (properties, triggers);
    }

    Field Field()
    {
        var first = Cur;
        // modify(name) { … } changes a field of the extended table; field(no; name; type) defines
        // one.
        if (Accept("modify"))
        {
            ExpectSym("("); var name = Name(); ExpectSym(")");
            var (modifiedProperties, modifiedTriggers) = ElementBody();
            return Vallavan.Syntax.Field.NewModification(name, modifiedProperties, modifiedTriggers, Span(first, Prev));
        }
        Expect("field"); ExpectSym("("); int no = IntValue(); ExpectSym(";"); var fieldName = Name(); ExpectSym(";"); var type = Type(); ExpectSym(")");
        var (properties, triggers) = ElementBody();
        // Enabled is derived from the field's own properties.
        return Vallavan.Syntax.Field.NewDefinition(Tuple.Create(no, Enabled(properties), fieldName, type), properties, triggers, Span(first, Prev));
    }

    // A field or key is enabled unless its properties say Enabled = false;.
    static bool Enabled(Property properties) =>
        !(properties is Vallavan.Syntax.Property.Properties list && list.Item.Any(p => p is Vallavan.Syntax.Property.ClientSideBooleanExpressionProperty
            { Item.Item2: Expression.BooleanLiteral { Item1: false } } enabled && string.Equals(enabled.Item.Item1.Name, "Enabled", StringComparison.OrdinalIgnoreCase)));

    FSharpList<Identifier> Names(string separator)
    {
        // At least one name is required, with the separator consumed between names, so A, B, C
        // gives three.
        var names = new List<Identifier> { Name() };
        while (AcceptSym(separator)) names.Add(Name());
        return L(names);
    }

    Key Key()
    {
        // key(name; field, field): the field list is read with Names.
        var first = Expect("key"); ExpectSym("("); var name = Name(); ExpectSym(";"); var fields = Names(","); ExpectSym(")");
        var (properties, _) = ElementBody();
        return new Key(Enabled(properties), name, fields, properties, Span(first, Prev));
    }

    FieldGroup FieldGroup()
    {
        var first = Cur;
        // addlast(name; fields) adds fields to an existing group; fieldgroup(name; fields) defines
        // a group with no id.
        bool addition = Accept("addlast");
        if (!addition) Expect("fieldgroup");
        ExpectSym("("); var name = Name(); ExpectSym(";"); var fields = Names(","); ExpectSym(")");
        var (properties, _) = ElementBody();
        return addition ? Vallavan.Syntax.FieldGroup.NewModification(name, fields, properties, Span(first, Prev))
            : Vallavan.Syntax.FieldGroup.NewDefinition(FSharpOption<int>.None, name, fields, properties, Span(first, Prev));
    }

    EnumValue EnumValue()
    {
        // value(ordinal; name); the ordinal may be negative, as IntValue accepts '-'.
        var first = Expect("value"); ExpectSym("("); int ordinal = IntValue(); ExpectSym(";"); var name = Name(); ExpectSym(")");
        var (properties, _) = ElementBody();
        return new EnumValue(ordinal, name, properties, Span(first, Prev));
    }

    // assembly("name") { properties; type(Full.Type.Name; Alias) { properties } }
    DotNetAssembly Assembly()
    {
        var first = Expect("assembly"); ExpectSym("(");
        var name = Name();
        ExpectSym(")"); ExpectSym("{");
        var properties = new List<Property>(); var types = new List<DotNetType>();
        // Entries other than type(…) are read as properties.
        while (!AcceptSym("}"))
            if (Cur.Is("type") && Ahead(1).IsSymbol("("))
            {
                var typeFirst = Take(); ExpectSym("(");
                var parts = new List<Token>();
                while (!Cur.IsSymbol(";") && !Cur.IsSymbol(")")) parts.Add(Cur.Kind == TokenKind.End ? throw Fail("')' expected") : Take());
                // With no tokens the name is empty and is positioned at the current token.
                var typeName = new Identifier(string.Concat(parts.Select(p => p.Text)), Rel(parts.Count > 0 ? parts[0] : Cur));
                var alias = AcceptSym(";") ? FSharpOption<Identifier>.Some(Name()) : FSharpOption<Identifier>.None;
                ExpectSym(")");
                var (typeProperties, _) = ElementBody();
                types.Add(new DotNetType(typeName, alias, typeProperties, Span(typeFirst, Prev)));
            }
            else properties.Add(Property());
        return new DotNetAssembly(name, L(types), Vallavan.Syntax.Property.NewProperties(L(properties)), Span(first, Prev));
    }

    // Past any [attribute] groups from token j.
    int AfterAttributes(int j)
    {
        // Only computes an index and leaves i unchanged. Nested brackets are counted: [A(B[1])]
        // reaches depth 2 and returns to 0, leaving j after the outer ']'. At End, the End index
        // is returned.
        while (toks[j].IsSymbol("["))
            for (int depth = 0; ; j++)
            {
                if (toks[j].Kind == TokenKind.End) return j;
                if (toks[j].IsSymbol("[")) depth++;
                else if (toks[j].IsSymbol("]") && --depth == 0) { j++; break; }
            }
        return j;
    }

    // [Name(arguments)] attributes of a procedure or variable.
    FSharpList<Annotation> Attributes()
    {
        var attributes = new List<Annotation>();
        while (Cur.IsSymbol("["))
        {
            var first = Take(); var name = Name(); var arguments = Expression.ExpressionEmpty;
            // An attribute without parentheses has empty arguments; with them, the arguments
            // become a list literal spanning from '(' to the last token read.
            if (Cur.IsSymbol("(")) { var open = Take(); arguments = Expression.NewListLiteral(Arguments(")"), Span(open, Prev)); }
            ExpectSym("]");
            attributes.Add(new Annotation(name, arguments, Span(first, Prev)));
        }
        return L(attributes);
    }

    // [protected] var: name[, name]: type; … (variables may carry attributes).
    VariableDeclarations VarSection()
    {
        var first = Cur;
        var modifier = Accept("protected") ? FSharpOption<VariableAccessModifier>.Some(VariableAccessModifier.Protected) : FSharpOption<VariableAccessModifier>.None;
        Expect("var");
        var variables = new List<VariableDeclaration>();
        // Lookahead: after any attributes, a name followed by ':' or ',' starts another
        // declaration. Anything else ends the section with i still before those attributes, so a
        // following procedure's attributes stay unread.
        for (int j = AfterAttributes(i); toks[j].IsName && (toks[j + 1].IsSymbol(":") || toks[j + 1].IsSymbol(",")); j = AfterAttributes(i))
        {
            // Jumps past the attribute groups; their tokens are not kept in the declaration.
            i = j;
            var declarationFirst = Cur; var names = Names(",");
            ExpectSym(":"); var type = Type(); ExpectSym(";");
            // a, b: Integer; gives two declarations with the same type and the span of the whole
            // declaration.
            variables.AddRange(names.Select(n => new VariableDeclaration(n, type, Span(declarationFirst, Prev))));
        }
        return new VariableDeclarations(modifier, L(variables), Span(first, Prev));
    }

    // [attributes] [local|internal|protected] procedure Name(parameters) [[name]: type] [;] [var …] [begin … end;], or trigger Name(…) …
    ProcedureDeclaration Procedure()
    {
        var first = Cur;
        var attributes = Attributes();
        // At most one scope keyword is taken; none means Global.
        var scope = Accept("local") ? ProcedureScope.Local : Accept("internal") ? ProcedureScope.Internal : Accept("protected") ? ProcedureScope.Protected : ProcedureScope.Global;
        bool trigger = Accept("trigger");
        if (!trigger) Expect("procedure");
        var name = Name();
        var parameters = Parameters();
        var returns = FSharpOption<ReturnValue>.None;
        // A return value is either ': type' or 'name: type', as in procedure F(): Integer or
        // procedure F() Result: Integer.
        if (Cur.IsSymbol(":") || (Cur.IsName && Ahead(1).IsSymbol(":")))
        {
            var returnFirst = Cur;
            var returnName = Cur.IsName ? FSharpOption<Identifier>.Some(Name()) : FSharpOption<Identifier>.None;
            ExpectSym(":");
            returns = FSharpOption<ReturnValue>.Some(new ReturnValue(returnName, Type(), Span(returnFirst, Prev)));
        }
        AcceptSym(";");
        var locals = new List<VariableDeclarations>();
        while (Cur.Is("var")) locals.Add(VarSection());
        var body = Cur.Is("begin") ? CodeBody() : Empty;
        // A trigger keeps no attributes, scope or return value, even when they were parsed.
        return trigger ? ProcedureDeclaration.NewTrigger(name, parameters, L(locals), body, Span(first, Prev))
            : ProcedureDeclaration.NewProcedure(attributes, scope, name, parameters, returns, L(locals), body, Span(first, Prev));
    }

    EventDeclaration Event()
    {
        var first = Cur; var attributes = Attributes();
        // An event has attributes, a name and parameters but no body, and its trailing ';' is
        // optional.
        Expect("event"); var name = Name(); var parameters = Parameters(); AcceptSym(";");
        return EventDeclaration.NewEvent(attributes, name, parameters, Span(first, Prev));
    }

    FSharpList<Parameter> Parameters()
    {
        var parameters = new List<Parameter>();
        ExpectSym("(");
        // () gives an empty list; otherwise parameters are separated by ';'.
        if (!Cur.IsSymbol(")"))
            do
            {
                var first = Cur;
                // var marks a by-reference parameter only when a name follows it, so in var:
                // Integer the word var is the parameter's name.
                var evaluation = Cur.Is("var") && Ahead(1).IsName ? ParameterEvaluation.ByReference : ParameterEvaluation.ByValue;
                if (evaluation == ParameterEvaluation.ByReference) i++;
                var name = Name(); ExpectSym(":");
                parameters.Add(new Parameter(evaluation, name, Type(), Span(first, Prev)));
            } while (AcceptSym(";"));
        ExpectSym(")");
        return L(parameters);
    }
}
