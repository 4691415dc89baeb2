/*
 * Parses the braced sections nested in an object body and stores each result in the shared Members
 * instance. Section picks a parser by the section keyword, and for extension objects it picks a
 * change parser instead of a definition parser. Every element parser reads its keyword through
 * Keyword and its parenthesized head through Head, HeadOnly and Then. It reads its optional braced
 * body through Element, which sorts entries into properties, triggers and recursive children.
 * Spans run from the element's first token to Prev, the last token consumed, so each span is taken
 * only after the whole element is read.
 */
using System.Collections.Immutable;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Syntax;

namespace Vallavan.ALParser;

// The nested sections: page layout, actions and views (and their extension changes), report dataset, labels and rendering,
// request pages, query elements and xmlport schema.
internal sealed partial class SyntaxParser
{
    // keyword { section }: parsed into the member list by the object kind (an extension takes changes).
    void Section(Members m)
    {
        // Receives the span from the section keyword to the closing brace from Items; the page
        // sections keep it, while the report, query and xmlport sections drop it.
        ImmutableArray<Position> p;
        // The keyword is only inspected here; Items or Name consume it inside each case. Any
        // keyword not listed, which from Member can only be requestpage, lands in the default
        // case.
        switch (Cur.Text.ToLowerInvariant())
        {
            // A guarded case must come before the plain case of the same keyword, since cases are
            // tried top to bottom; in a pageextension the layout therefore holds control changes,
            // not controls.
            case "layout" when m.Extension: m.ExtensionLayout = Some(new PageExtensionLayout(Items(ControlChange, out p), p)); break;
            case "layout": m.Layout = Some(new PageLayout(Items(Control, out p), p)); break;
            case "actions" when m.Extension: m.ExtensionActions = Some(new PageExtensionActions(Items(ActionChange, out p), p)); break;
            case "actions": m.Actions = Some(new PageActions(Items(ActionItem, out p), p)); break;
            case "views" when m.Extension: m.ExtensionViews = Some(new PageExtensionViews(Items(ViewChange, out p), p)); break;
            case "views": m.Views = Some(new PageViews(Items(View, out p), p)); break;
            // In a reportextension the dataset holds changes; in a report it holds data items and
            // columns.
            case "dataset" when m.Extension: m.DatasetChanges = Items(DataItemChange, out _); break;
            case "dataset": m.Dataset = Items(DataItem, out _); break;
            case "labels": m.Labels = Items(ReportLabel, out _); break;
            case "rendering": m.Rendering = Items(RenderingLayout, out _); break;
            case "schema": m.Schema = Items(XmlPortNode, out _); break;
            case "elements": m.Elements = Items(QueryElement, out _); break;
            default:
            {
                // The request page is parsed as a nested object body, reusing Members with the
                // outer Extension flag. Its properties, layout, actions and procedures are then
                // taken from that inner result, and its span runs from the keyword to the inner
                // closing brace.
                var first = Cur; var keyword = Name(); var r = Body(m.Extension);
                m.RequestPage = Some(new RequestPage(keyword, r.Properties, r.Layout, r.Actions, r.Procedures, Span(first, r.Close)));
                break;
            }
        }
    }

    /// <summary>
    /// Wraps a value in an F# option, as the Members option fields require.
    /// </summary>
    static FSharpOption<T> Some<T>(T value) => FSharpOption<T>.Some(value);

    /// <summary>
    /// Reads '{ item item … }' with each item read by the given parser; '{' is required, and an
    /// empty pair gives an empty F# list.
    /// </summary>
    FSharpList<T> Braced<T>(Func<T> item)
    {
        ExpectSym("{");
        var items = new List<T>();
        while (!AcceptSym("}")) items.Add(item());
        return L(items);
    }

    // { properties, triggers and child elements } of an element (optional).
    (Property, ProcedureDeclaration, FSharpList<T>) Element<T>(Func<T> child)
    {
        var properties = new List<Property>(); var triggers = new List<ProcedureDeclaration>(); var children = new List<T>();
        // Without '{' the element has no body and all three lists are empty. When child is null,
        // every entry that is not a trigger is read as a property. With a child parser, only a
        // name followed by '=' is a property, so nested elements such as field(…) go to child.
        if (AcceptSym("{"))
            while (!AcceptSym("}"))
                if (Cur.Is("trigger")) triggers.Add(Procedure());
                else if (child == null || (Cur.IsName && Ahead(1).IsSymbol("="))) properties.Add(Property());
                else children.Add(child());
        // The lists are wrapped as the Properties and Declarations variants so callers can pass
        // them straight to node constructors.
        return (Vallavan.Syntax.Property.NewProperties(L(properties)), ProcedureDeclaration.NewDeclarations(L(triggers)), L(children));
    }

    // keyword(name: the element's name, with its keyword and '(' taken.
    Identifier Head() { Take(); ExpectSym("("); return Name(); }
    /// <summary>
    /// keyword(name): the closed head used by elements that take no second argument.
    /// </summary>
    Identifier HeadOnly() { var name = Head(); ExpectSym(")"); return name; }
    /// <summary>
    /// Reads '; value )' to finish a two-part head: for field(Amount; Rec.Amount), Head takes
    /// 'field(Amount' and Then reads the rest.
    /// </summary>
    T Then<T>(Func<T> value) { ExpectSym(";"); var v = value(); ExpectSym(")"); return v; }
    /// <summary>
    /// A table given by number or name, as in the second argument of dataitem(…; …).
    /// </summary>
    ObjectReference TableRef() => new(ObjectType.Table, Ref());

    // The element keyword at the current token, when a '(' follows it.
    string Keyword() => Cur.Kind == TokenKind.Identifier && Ahead(1).IsSymbol("(") ? Cur.Text.ToLowerInvariant() : "";

    /// <summary>
    /// Parses one page layout control, recursing through Braced for area and through Element for
    /// groups; field, part, systempart, chartpart and usercontrol take a second argument after ';'.
    /// </summary>
    PageControl Control()
    {
        var first = Cur;
        // A local function rather than a value: it reads Prev when called, so each case calls it
        // after the body is consumed and the span covers the whole control.
        ImmutableArray<Position> Here() => Span(first, Prev);
        switch (Keyword())
        {
            case "area": { var name = HeadOnly(); var controls = Braced(Control); return PageControl.NewArea(name, controls, Here()); }
            case "group" or "repeater" or "cuegroup" or "fixed" or "grid":
            {
                // Keyword is read again before HeadOnly consumes the token; group maps to Group
                // through the fallback arm.
                var kind = Keyword() switch { "repeater" => PageGroupKind.Repeater, "cuegroup" => PageGroupKind.CueGroup, "fixed" => PageGroupKind.Fixed, "grid" => PageGroupKind.Grid, _ => PageGroupKind.Group };
                var name = HeadOnly(); var (properties, _, controls) = Element<PageControl>(Control);
                return PageControl.NewGroup(kind, name, properties, controls, Here());
            }
            // Only field and usercontrol keep the triggers that Element collects; the other leaf
            // controls discard them.
            case "field": { var name = Head(); var source = Then(Expr); var (properties, triggers, _) = Element<object>(null); return PageControl.NewField(name, source, properties, triggers, Here()); }
            case "label": { var name = HeadOnly(); var (properties, _, _) = Element<object>(null); return PageControl.NewLabel(name, properties, Here()); }
            case "part": { var name = Head(); var page = Then(() => new ObjectReference(ObjectType.Page, Ref())); var (properties, _, _) = Element<object>(null); return PageControl.NewPart(name, page, properties, Here()); }
            case "systempart": { var name = Head(); var part = Then(Name); var (properties, _, _) = Element<object>(null); return PageControl.NewSystemPart(name, part, properties, Here()); }
            case "chartpart": { var name = Head(); var chart = Then(Name); var (properties, _, _) = Element<object>(null); return PageControl.NewChartPart(name, chart, properties, Here()); }
            case "usercontrol":
            {
                var name = Head(); var addIn = Then(() => new ObjectReference(ObjectType.ControlAddIn, Ref())); var (properties, triggers, _) = Element<object>(null);
                return PageControl.NewUserControl(name, addIn, properties, triggers, Here());
            }
            // An identifier not followed by '(' gives Keyword an empty string and also ends here.
            default: throw Fail("page control expected");
        }
    }

    /// <summary>
    /// Parses one page action: area and group nest further actions, the rest are leaves, and only
    /// action and fileuploadaction keep their triggers.
    /// </summary>
    PageAction ActionItem()
    {
        var first = Cur;
        ImmutableArray<Position> Here() => Span(first, Prev);
        switch (Keyword())
        {
            case "area": { var name = HeadOnly(); var actions = Braced(ActionItem); return PageAction.NewArea(name, actions, Here()); }
            case "group": { var name = HeadOnly(); var (properties, _, actions) = Element<PageAction>(ActionItem); return PageAction.NewGroup(name, properties, actions, Here()); }
            case "action": { var name = HeadOnly(); var (properties, triggers, _) = Element<object>(null); return PageAction.NewAction(name, properties, triggers, Here()); }
            case "actionref": { var name = Head(); var target = Then(Name); var (properties, _, _) = Element<object>(null); return PageAction.NewActionRef(name, target, properties, Here()); }
            case "customaction": { var name = HeadOnly(); var (properties, _, _) = Element<object>(null); return PageAction.NewCustomAction(name, properties, Here()); }
            case "systemaction":
            {
                // The kind is optional: systemaction(A; B) gives kind B, while systemaction(A)
                // reuses A as the kind.
                var name = Head(); var kind = AcceptSym(";") ? Name() : name; ExpectSym(")");
                var (properties, _, _) = Element<object>(null);
                return PageAction.NewSystemAction(name, kind, properties, Here());
            }
            case "fileuploadaction": { var name = HeadOnly(); var (properties, triggers, _) = Element<object>(null); return PageAction.NewFileUploadAction(name, properties, triggers, Here()); }
            case "separator": { var name = HeadOnly(); var (properties, _, _) = Element<object>(null); return PageAction.NewSeparator(name, properties, Here()); }
            default: throw Fail("page action expected");
        }
    }

    PageView View()
    {
        var first = Cur;
        // Only view(name) entries are accepted, each with an optional body of properties.
        if (Keyword() != "view") throw Fail("view expected");
        var name = HeadOnly(); var (properties, _, _) = Element<object>(null);
        return new PageView(name, properties, Span(first, Prev));
    }

    /// <summary>
    /// Matched case-insensitively against the raw token text in Change, ViewChange and
    /// DataItemChange.
    /// </summary>
    static readonly HashSet<string> AddWords = new(StringComparer.OrdinalIgnoreCase) { "addfirst", "addlast", "addafter", "addbefore" };
    static readonly HashSet<string> MoveWords = new(StringComparer.OrdinalIgnoreCase) { "movefirst", "movelast", "moveafter", "movebefore" };

    /// <summary>
    /// Maps a change keyword by its suffix: addafter and moveafter give After, addbefore and
    /// movebefore give Before, and addfirst and movefirst give First. Anything else gives Last.
    /// Callers pass the keyword token saved before it was consumed.
    /// </summary>
    static Positioning PositioningOf(Token t) =>
        t.Text.EndsWith("after", StringComparison.OrdinalIgnoreCase) ? Positioning.After : t.Text.EndsWith("before", StringComparison.OrdinalIgnoreCase) ? Positioning.Before
        : t.Text.EndsWith("first", StringComparison.OrdinalIgnoreCase) ? Positioning.First : Positioning.Last;

    // addfirst|addlast|addafter|addbefore(anchor) { items } | movefirst|movelast|moveafter|movebefore(anchor; names) | modify(name) { properties, triggers }
    T Change<T, TItem>(Func<TItem> item, Func<Positioning, Identifier, FSharpList<TItem>, ImmutableArray<Position>, T> add,
        Func<Positioning, Identifier, FSharpList<Identifier>, ImmutableArray<Position>, T> move, Func<Identifier, Property, ProcedureDeclaration, ImmutableArray<Position>, T> modify)
    {
        // The generic item parser and three constructors let page controls and actions share one
        // grammar. The keyword token is kept in first because Head consumes it before
        // PositioningOf reads it.
        var first = Cur;
        if (Cur.Is("modify")) { var name = HeadOnly(); var (properties, triggers, _) = Element<object>(null); return modify(name, properties, triggers, Span(first, Prev)); }
        if (AddWords.Contains(Cur.Text)) { var anchor = HeadOnly(); var items = Braced(item); return add(PositioningOf(first), anchor, items, Span(first, Prev)); }
        // A move lists names only: moveafter(X; A, B) moves A and B after X, and a trailing ';' is
        // optional.
        if (MoveWords.Contains(Cur.Text)) { var anchor = Head(); var names = Then(() => Names(",")); AcceptSym(";"); return move(PositioningOf(first), anchor, names, Span(first, Prev)); }
        throw Fail("addfirst, addlast, addafter, addbefore, movefirst, movelast, moveafter, movebefore or modify expected");
    }

    /// <summary>
    /// Each of these binds Change to its item parser and to the node constructors of its change
    /// type.
    /// </summary>
    PageControlChange ControlChange() => Change<PageControlChange, PageControl>(Control, PageControlChange.NewAddControls, PageControlChange.NewMoveControls, PageControlChange.NewModifyControl);
    PageActionChange ActionChange() => Change<PageActionChange, PageAction>(ActionItem, PageActionChange.NewAddActions, PageActionChange.NewMoveActions, PageActionChange.NewModifyAction);

    // addfirst|…[(anchor)] { views } | movefirst|…([anchor;] names) | modify(name) { properties }: the anchor is optional for views.
    PageViewChange ViewChange()
    {
        var first = Cur;
        if (Cur.Is("modify")) { var name = HeadOnly(); var (properties, _, _) = Element<object>(null); return PageViewChange.NewModifyView(name, properties, Span(first, Prev)); }
        // Unlike Change, the keyword itself is kept as a name, and the anchor may be absent.
        bool add = AddWords.Contains(Cur.Text);
        if (!add && !MoveWords.Contains(Cur.Text)) throw Fail("addfirst, addlast, addafter, addbefore, movefirst, movelast, moveafter, movebefore or modify expected");
        var keyword = Name();
        var anchor = FSharpOption<Identifier>.None;
        if (add)
        {
            // addfirst { … } has no anchor; addafter(X) { … } gives anchor X.
            if (AcceptSym("(")) { anchor = Some(Name()); ExpectSym(")"); }
            return PageViewChange.NewAddViews(PositioningOf(first), anchor, keyword, Braced(View), Span(first, Prev));
        }
        // The first list is ambiguous until ';' is seen. movefirst(A, B) moves A and B with no
        // anchor. moveafter(X; A, B) makes X, the head of the first list, the anchor and then
        // reads the names again.
        ExpectSym("("); var names = Names(",");
        if (AcceptSym(";")) { anchor = Some(names.Head); names = Names(","); }
        ExpectSym(")"); AcceptSym(";");
        return PageViewChange.NewMoveViews(PositioningOf(first), anchor, keyword, names, Span(first, Prev));
    }

    // dataitem(Name; Table) { properties, columns, data items, triggers } | column(Name; source) { properties }
    ReportDataItemElement DataItem()
    {
        var first = Cur;
        switch (Keyword())
        {
            case "dataitem":
            {
                // Data items nest recursively through Element: a name followed by '=' is a
                // property, and anything else is read as a column or data item.
                var name = Head(); var table = Then(TableRef); var (properties, triggers, children) = Element<ReportDataItemElement>(DataItem);
                return ReportDataItemElement.NewDataItem(name, table, children, properties, triggers, Span(first, Prev));
            }
            case "column": { var name = Head(); var source = Then(Expr); var (properties, _, _) = Element<object>(null); return ReportDataItemElement.NewColumn(name, source, properties, Span(first, Prev)); }
            default: throw Fail("dataitem or column expected");
        }
    }

    // add(dataitem) { columns } | addfirst|…(anchor) { data items } | modify(dataitem) { properties, triggers }
    ReportDataItemChange DataItemChange()
    {
        var first = Cur;
        // add only matches when '(' follows it, and it is tested before AddWords, which does not
        // contain it. Its body is read with DataItem, so columns and nested data items both parse.
        if (Keyword() == "add") { var name = HeadOnly(); return ReportDataItemChange.NewAddColumns(name, Braced(DataItem), Span(first, Prev)); }
        if (Cur.Is("modify")) { var name = HeadOnly(); var (properties, triggers, _) = Element<object>(null); return ReportDataItemChange.NewModifyDataItem(name, properties, triggers, Span(first, Prev)); }
        if (!AddWords.Contains(Cur.Text)) throw Fail("add, addfirst, addlast, addafter, addbefore or modify expected");
        var anchor = HeadOnly();
        return ReportDataItemChange.NewAddDataItems(PositioningOf(first), anchor, Braced(DataItem), Span(first, Prev));
    }

    // Name = 'text'[, Comment = …][, Locked = …][, MaxLength = …];
    ReportLabel ReportLabel()
    {
        // A label is 'name = value;', with the text and its attributes read by Label.
        var first = Cur; var name = Name(); ExpectSym("=");
        var (text, attributes) = Label(); ExpectSym(";");
        return new ReportLabel(name, text, attributes, Span(first, Prev));
    }

    // layout(Name) { properties }
    ReportLayout RenderingLayout()
    {
        var first = Cur;
        // Only layout(name) entries are accepted in rendering.
        if (Keyword() != "layout") throw Fail("layout expected");
        var name = HeadOnly(); var (properties, _, _) = Element<object>(null);
        return new ReportLayout(name, properties, Span(first, Prev));
    }

    // dataitem(Name; Table) { properties, columns, filters, data items } | column(Name; Field) { … } | filter(Name; Field) { … }
    QueryElement QueryElement()
    {
        var first = Cur;
        switch (Keyword())
        {
            case "dataitem":
            {
                // Triggers inside a query data item are dropped; columns and filters take a plain
                // field name, not an expression.
                var name = Head(); var table = Then(TableRef); var (properties, _, children) = Element<QueryElement>(QueryElement);
                return Vallavan.Syntax.QueryElement.NewDataItem(name, table, children, properties, Span(first, Prev));
            }
            case "column": { var name = Head(); var field = Then(Name); var (properties, _, _) = Element<object>(null); return Vallavan.Syntax.QueryElement.NewColumn(name, field, properties, Span(first, Prev)); }
            case "filter": { var name = Head(); var field = Then(Name); var (properties, _, _) = Element<object>(null); return Vallavan.Syntax.QueryElement.NewFilter(name, field, properties, Span(first, Prev)); }
            default: throw Fail("dataitem, column or filter expected");
        }
    }

    // tableelement(Name; Table) | textelement(Name) { … nodes } | fieldelement(Name; source) | textattribute(Name) | fieldattribute(Name; source)
    XmlPortNode XmlPortNode()
    {
        var first = Cur;
        ImmutableArray<Position> Here() => Span(first, Prev);
        switch (Keyword())
        {
            case "tableelement":
            {
                // tableelement and textelement nest further nodes through Element; the field and
                // attribute nodes are leaves.
                var name = Head(); var table = Then(TableRef); var (properties, triggers, children) = Element<XmlPortNode>(XmlPortNode);
                return Vallavan.Syntax.XmlPortNode.NewTableElement(name, table, children, properties, triggers, Here());
            }
            // textelement has no table, only a closed name head.
            case "textelement": { var name = HeadOnly(); var (properties, triggers, children) = Element<XmlPortNode>(XmlPortNode); return Vallavan.Syntax.XmlPortNode.NewTextElement(name, children, properties, triggers, Here()); }
            case "fieldelement": { var name = Head(); var source = Then(Expr); var (properties, triggers, _) = Element<object>(null); return Vallavan.Syntax.XmlPortNode.NewFieldElement(name, source, properties, triggers, Here()); }
            case "textattribute": { var name = HeadOnly(); var (properties, triggers, _) = Element<object>(null); return Vallavan.Syntax.XmlPortNode.NewTextAttribute(name, properties, triggers, Here()); }
            case "fieldattribute": { var name = Head(); var source = Then(Expr); var (properties, triggers, _) = Element<object>(null); return Vallavan.Syntax.XmlPortNode.NewFieldAttribute(name, source, properties, triggers, Here()); }
            default: throw Fail("tableelement, textelement, fieldelement, textattribute or fieldattribute expected");
        }
    }
}
