/*
 * Tests that the AL parser turns source text into the expected syntax trees: statements in
 * procedure bodies, operator precedence, table relations, pages, page extensions, reports, queries
 * and xmlports. Each test parses through Single, which fails unless parsing succeeds with exactly
 * one object. It then walks the F# union cases through their ItemN fields, so renumbered or
 * reordered case fields break these paths. Show turns an expression into a prefix string, so a
 * precedence or grouping check becomes one string comparison. Body wraps a statement block in a
 * fixed codeunit, so a test only writes the begin..end part.
 */
using Microsoft.FSharp.Collections;
using Vallavan.ALParser;
using Vallavan.Syntax;

namespace Prism.Tests;

public class AlParserBodyTests
{
    /// <summary>
    /// Parses with an empty preprocessor symbol set and no compiler directives; a parse error fails
    /// the test with its message, and Assert.Single fails on zero or several objects.
    /// </summary>
    static AlObject Single(string text)
    {
        // Error is an F# option, so a successful parse gives null here and a failure carries its
        // message in Value.
        var result = AlSourceParser.parseText(text, SetModule.Empty<PreprocessorSymbol>(), FSharpList<CompilerDirective>.Empty);
        Assert.True(result.Error == null, result.Error?.Value.Message);
        return Assert.Single(result.Objects);
    }

    /// <summary>
    /// Unwraps the Declarations case of a member list; any other case throws InvalidCastException
    /// rather than failing an assertion.
    /// </summary>
    static FSharpList<ProcedureDeclaration> Members(ProcedureDeclaration declarations) => ((ProcedureDeclaration.Declarations)declarations).Item;

    /// <summary>
    /// The caller's text must supply the procedure's begin..end; so the trailing brace closes the
    /// codeunit; Items, i and n exist for the statements to use.
    /// </summary>
    static FSharpList<Statement> Body(string procedureBody)
    {
        // Item4.Item2.Item2 is the codeunit's member list, and Head is its only member, procedure
        // P.
        var codeunit = Assert.IsType<AlObject.Codeunit>(Single("codeunit 1 C\n{\n    procedure P(Items: List of [Integer])\n    var\n        i, n: Integer;\n" + procedureBody + "\n}\n"));
        var procedure = Assert.IsType<ProcedureDeclaration.Procedure>(Members(codeunit.Item4.Item2.Item2).Head);
        // Item7 is the procedure body, required to be a Block; its Item1 is the list of top-level
        // statements.
        return Assert.IsType<Statement.Block>(procedure.Item7).Item1;
    }

    /// <summary>
    /// Indexed by the Tag of a BinaryOperator case, so this order must match the union's case
    /// order: tag 0 prints "::", tag 2 prints "+". Adding or reordering cases shifts every name
    /// after that point.
    /// </summary>
    static readonly string[] BinaryOperators = { "::", ".", "+", "-", "*", "/", "div", "mod", "=", "<>", "<", "<=", ">", ">=", "and", "or", "xor", "in", "..", "is", "as" };
    /// <summary>
    /// Indexed by the Tag of a UnaryOperator case in the same way: tag 0 is "-", tag 2 is "not".
    /// </summary>
    static readonly string[] UnaryOperators = { "-", "+", "not" };

    // An expression as a prefix form: (op left right), f(args), e[index], [list].
    static string Show(Expression e) => e switch
    {
        Expression.Identifier x => x.Item.Name,
        Expression.IntegerLiteral x => x.Item1.ToString(),
        Expression.StringLiteral x => $"'{x.Item1}'",
        Expression.ListLiteral x => $"[{string.Join(", ", x.Item1.Select(Show))}]",
        Expression.Call x => $"{Show(x.Item1)}({string.Join(", ", x.Item2.Select(Show))})",
        Expression.Index x => $"{Show(x.Item1)}[{string.Join(", ", x.Item2.Select(Show))}]",
        Expression.BinaryOp x => $"({BinaryOperators[x.Item.Item2.Tag]} {Show(x.Item.Item1)} {Show(x.Item.Item3)})",
        Expression.UnaryOp x => $"({UnaryOperators[x.Item.Item1.Tag]} {Show(x.Item.Item2)})",
        _ => e.GetType().Name,
    };

    [Fact]
    public void A_procedure_body_gives_its_nested_statements()
    {
        // Covers every statement kind once: if with else, case with ranges and an else, while,
        // repeat, for downto nesting foreach and with, and exit with a value.
        var statements = Body("""
                begin
                    if n > 0 then begin
                        n := 0;
                        Message('reset');
                    end else
                        n += 1;
                    case n of
                        1, 2:
                            exit;
                        3 .. 5:
                            n -= 1;
                        else
                            n := 9;
                            n *= 2;
                    end;
                    while n < 10 do
                        n := n + 1;
                    repeat
                        n := n - 1;
                    until n = 0;
                    for i := 3 downto 1 do
                        foreach n in Items do
                            with Rec do
                                Modify();
                    exit(n);
                end;
            """).ToList();
        // Only the six top-level statements appear; the nested for, foreach and with sit inside
        // the For node, not in this list.
        Assert.Equal(new[] { "If", "Case", "While", "Repeat", "For", "Exit" }, statements.Select(s => s.GetType().Name));
        var @if = (Statement.If)statements[0];
        Assert.Equal("(> n 0)", Show(@if.Item1));
        Assert.Equal(new[] { "Assignment", "Call" }, Assert.IsType<Statement.Block>(@if.Item2).Item1.Select(s => s.GetType().Name));
        Assert.Equal("Message('reset')", Show(((Statement.Call)((Statement.Block)@if.Item2).Item1[1]).Item1));
        // The else branch is an option taken with Value; n += 1 becomes a CompoundAssignment whose
        // Item2 is the operator Add.
        Assert.Equal(BinaryOperator.Add, Assert.IsType<Statement.CompoundAssignment>(@if.Item3.Value).Item2);
        var @case = (Statement.Case)statements[1];
        // Each branch's values are joined, so "1, 2" is two values, and 3 .. 5 is one value, the
        // binary ".." range.
        Assert.Equal(new[] { "1, 2", "(.. 3 5)" }, @case.Item2.Select(b => string.Join(", ", b.Values.Select(Show))));
        Assert.Equal(new[] { "Exit", "CompoundAssignment" }, @case.Item2.Select(b => b.Statement.GetType().Name));
        // The case's else holds two statements without begin..end, yet they come back as a single
        // Block of length 2.
        Assert.Equal(2, Assert.IsType<Statement.Block>(@case.Item3.Value).Item1.Length);
        // A repeat body is a plain statement list in Item1, not a Block, so Assert.Single checks
        // its one assignment directly.
        Assert.Equal("(- n 1)", Show(Assert.IsType<Statement.Assignment>(Assert.Single(((Statement.Repeat)statements[3]).Item1)).Item2));
        Assert.Equal("(= n 0)", Show(((Statement.Repeat)statements[3]).Item2));
        var @for = (Statement.For)statements[4];
        // Item3 is true here because the loop counts downto; the bounds are Item2 and Item4.
        Assert.Equal(("i", "3", true, "1"), (@for.Item1.Name, Show(@for.Item2), @for.Item3, Show(@for.Item4)));
        var @foreach = Assert.IsType<Statement.Foreach>(@for.Item5);
        Assert.Equal("Modify()", Show(Assert.IsType<Statement.Call>(Assert.IsType<Statement.With>(@foreach.Item3).Item2).Item1));
        // Exit's value is an option, present because exit(n) has an argument.
        Assert.Equal("n", Show(((Statement.Exit)statements[5]).Item1.Value));
    }

    [Fact]
    public void Expressions_follow_the_AL_operator_hierarchy()
    {
        // Each line is one assignment, and only its right side is compared, rendered by Show.
        var statements = Body("""
                begin
                    R := -A + B * C.D(1)[2] <= E::F xor G or not H;
                    S := n in [1 .. 2, 5];
                    T := (A + B) * -(C - D) div 2 mod 3;
                    U := Rec.Type::Person;
                end;
            """).Cast<Statement.Assignment>().Select(a => Show(a.Item2)).ToList();
        // Relational operators bind loosest, so <= splits the whole line. On the right, xor and or
        // sit at the additive level and group left to right: (E::F xor G) first, then or with not
        // H. Unary minus, * and :: bind tighter, and the call and index chain onto the member
        // access C.D.
        Assert.Equal("(<= (+ (- A) (* B (. C D)(1)[2])) (or (xor (:: E F) G) (not H)))", statements[0]);
        // The list literal holds a range and a single value, and in takes the whole list as its
        // right operand.
        Assert.Equal("(in n [(.. 1 2), 5])", statements[1]);
        // Parentheses leave no node of their own. * div mod share one level and group left to
        // right, so the product is divided by 2 and that result taken mod 3.
        Assert.Equal("(mod (div (* (+ A B) (- (- C D))) 2) 3)", statements[2]);
        // Member access binds tighter than ::, so Rec.Type is the left operand of the option
        // access.
        Assert.Equal("(:: (. Rec Type) Person)", statements[3]);
    }

    [Fact]
    public void A_table_relation_keeps_its_conditional_clauses_and_filters()
    {
        // One TableRelation with an if branch carrying where filters, and an else if branch naming
        // a field of another table.
        var table = Assert.IsType<AlObject.Table>(Single("""
            table 1 Line
            {
                fields
                {
                    field(1; "No."; Code[20])
                    {
                        TableRelation = if (Type = const(Item)) Item where(Blocked = const(false), "Unit Price" = filter(> 0 & < 100))
                            else if (Type = filter(Resource | Cost)) Resource."No.";
                    }
                }
            }
            """));
        // Item3.Item2.Items.Head is the first field definition, and its Item2 holds its property
        // list; the relation is the head of that list.
        var property = ((Property.Properties)Assert.IsType<Field.Definition>(table.Item3.Item2.Items.Head).Item2).Item.Head;
        // Item.Item2 gives one relation per if/else branch, in source order.
        var relations = Assert.IsType<Property.TableRelationProperty>(property).Item.Item2.ToList();
        // The qualified name's ToString joins table and field with a dot, so Resource."No." gives
        // "Resource.No.".
        Assert.Equal(new[] { "Item", "Resource.No." }, relations.Select(r => r.Name.ToString()));
        Assert.Equal("Item", Show(Assert.IsType<ConditionExpression.CONST>(Assert.Single(relations[0].IfConditions).Expression).Item));
        Assert.Equal(new[] { "Blocked", "Unit Price" }, relations[0].WhereConditions.Select(c => c.Field.Name));
        // The filter "> 0 & < 100" parses as one composite expression: Item2 is the "&" operator,
        // and Item1 and Item3 are unary filters holding ">" and "<".
        var range = Assert.IsType<FilterExpression.CompositeBinaryFilterExpression>(Assert.IsType<ConditionExpression.FILTER>(relations[0].WhereConditions[1].Expression).Item);
        Assert.Equal(("&", ">", "<"), (range.Item2, ((FilterExpression.UnaryFilterExpression)range.Item1).Item1, ((FilterExpression.UnaryFilterExpression)range.Item3).Item1));
        // "Resource | Cost" is likewise a composite filter, with "|" as its operator.
        var either = Assert.IsType<FilterExpression.CompositeBinaryFilterExpression>(Assert.IsType<ConditionExpression.FILTER>(Assert.Single(relations[1].IfConditions).Expression).Item);
        Assert.Equal("|", either.Item2);
        Assert.Empty(relations[1].WhereConditions);
    }

    /// <summary>
    /// One card page exercising a table view, nested layout groups, a field trigger, a part with a
    /// link, a system part, an action group with a separator, a promoted actionref and a view.
    /// </summary>
    const string CardPage = """
        page 10 Card
        {
            SourceTable = Customer;
            SourceTableView = sorting("No.") where(Blocked = const(false));
            layout
            {
                area(Content)
                {
                    group(General)
                    {
                        Caption = 'General';
                        field("No."; Rec."No.") { trigger OnValidate() begin CurrPage.Update(); end; }
                        field(Name; Rec.Name) { }
                    }
                    part(Lines; "Customer Lines") { SubPageLink = "Customer No." = field("No."); }
                }
                area(FactBoxes) { systempart(Links; Links) { } }
            }
            actions
            {
                area(Processing)
                {
                    group(Posting)
                    {
                        action(Post) { Image = Post; trigger OnAction() begin Post(); end; }
                        separator(Sep) { }
                    }
                }
                area(Promoted) { actionref(Post_Promoted; Post) { } }
            }
            views
            {
                view(Blocked) { Filters = where(Blocked = const(true)); }
            }
        }
        """;

    [Fact]
    public void A_page_gives_its_layout_actions_and_views()
    {
        // A page's Item3 unpacks to properties, layout, actions and views, with a fifth part
        // ignored; layout, actions and views are options read through Value.
        var (properties, layout, actions, views, _) = Assert.IsType<AlObject.Page>(Single(CardPage)).Item3;
        // Index 1 is SourceTableView, the second property after SourceTable; Item1 of the view
        // holds the sorting keys and Item3 its where conditions.
        var view = Assert.IsType<Property.TableViewProperty>(((Property.Properties)properties).Item[1]).Item.Item2;
        Assert.Equal(("No.", "Blocked"), (Assert.Single(view.Item1).Name, Assert.Single(view.Item3).Field.Name));
        var areas = layout.Value.Controls.Cast<PageControl.Area>().ToList();
        Assert.Equal(new[] { "Content", "FactBoxes" }, areas.Select(a => a.Item1.Name));
        var general = Assert.IsType<PageControl.Group>(areas[0].Item2[0]);
        Assert.Equal((PageGroupKind.Group, "General"), (general.Item1, general.Item2.Name));
        var fields = general.Item4.Cast<PageControl.Field>().ToList();
        Assert.Equal(new[] { "(. Rec No.)", "(. Rec Name)" }, fields.Select(f => Show(f.Item2)));
        Assert.Equal("OnValidate", Assert.IsType<ProcedureDeclaration.Trigger>(Members(fields[0].Item4).Head).Item1.Name);
        var part = Assert.IsType<PageControl.Part>(areas[0].Item2[1]);
        // ObjectReference compares structurally, so a newly built reference to page "Customer
        // Lines" by name equals the parsed one.
        Assert.Equal(new ObjectReference(ObjectType.Page, Reference.NewName("Customer Lines")), part.Item2);
        Assert.Equal("Customer No.", Assert.IsType<Property.TableFilterProperty>(((Property.Properties)part.Item3).Item.Head).Item.Item2.Head.Field.Name);
        Assert.Equal("Links", Assert.IsType<PageControl.SystemPart>(Assert.Single(areas[1].Item2)).Item2.Name);
        var actionAreas = actions.Value.Actions.Cast<PageAction.Area>().ToList();
        var posting = Assert.IsType<PageAction.Group>(Assert.Single(actionAreas[0].Item2));
        Assert.Equal(new[] { "Action", "Separator" }, posting.Item3.Select(a => a.GetType().Name));
        // The action's member list holds exactly its OnAction trigger.
        Assert.Single(Members(((PageAction.Action)posting.Item3[0]).Item3));
        // Item1 of the actionref is its own name, and Item2 the action it points at.
        Assert.Equal(("Post_Promoted", "Post"), (((PageAction.ActionRef)Assert.Single(actionAreas[1].Item2)).Item1.Name, ((PageAction.ActionRef)actionAreas[1].Item2[0]).Item2.Name));
        var blocked = Assert.Single(views.Value.Views);
        Assert.Equal("Blocked", Assert.IsType<Property.FiltersProperty>(((Property.Properties)blocked.Properties).Item.Head).Item.Item2.Head.Field.Name);
    }

    [Fact]
    public void A_page_extension_adds_moves_and_modifies()
    {
        var extension = Assert.IsType<AlObject.PageExtension>(Single("""
            pageextension 11 CardExt extends Card
            {
                layout
                {
                    addafter(Name) { field(Extra; Rec.Extra) { } }
                    movefirst(General; Name, "No.")
                    modify(Name) { Visible = false; }
                }
                actions
                {
                    addlast(Processing) { action(Recalculate) { } }
                    moveafter(Post; Sep)
                    modify(Post) { Enabled = false; }
                }
                views
                {
                    addfirst { view(Open) { } }
                }
            }
            """));
        // The extension's body sits in Item4, in the same layout, actions, views order as a page.
        var (_, layout, actions, views, _) = extension.Item4;
        var changes = layout.Value.Changes.ToList();
        var add = Assert.IsType<PageControlChange.AddControls>(changes[0]);
        // The add change holds the positioning, the anchor control and the list of added controls.
        Assert.Equal((Positioning.After, "Name", "Extra"), (add.Item1, add.Item2.Name, ((PageControl.Field)add.Item3.Head).Item1.Name));
        var move = Assert.IsType<PageControlChange.MoveControls>(changes[1]);
        Assert.Equal((Positioning.First, "General"), (move.Item1, move.Item2.Name));
        // A move keeps its controls in source order, after the target group in Item2.
        Assert.Equal(new[] { "Name", "No." }, move.Item3.Select(n => n.Name));
        Assert.Equal("Name", Assert.IsType<PageControlChange.ModifyControl>(changes[2]).Item1.Name);
        Assert.Equal(new[] { "AddActions", "MoveActions", "ModifyAction" }, actions.Value.Changes.Select(c => c.GetType().Name));
        Assert.Equal(Positioning.After, ((PageActionChange.MoveActions)actions.Value.Changes[1]).Item1);
        var addViews = Assert.IsType<PageViewChange.AddViews>(Assert.Single(views.Value.Changes));
        // addfirst in views has no anchor, and F# represents that empty option as null in Item2.
        Assert.Equal((Positioning.First, true, "Open"), (addViews.Item1, addViews.Item2 == null, Assert.Single(addViews.Item4).Name.Name));
    }

    [Fact]
    public void A_report_gives_its_data_items_columns_request_page_labels_and_layouts()
    {
        var report = Assert.IsType<AlObject.Report>(Single("""
            report 12 Sales
            {
                dataset
                {
                    dataitem(Customer; Customer)
                    {
                        DataItemTableView = sorting("No.");
                        column(No; "No.") { }
                        column(Twice; Balance * 2) { }
                        dataitem(Entry; "Cust. Ledger Entry")
                        {
                            DataItemLink = "Customer No." = field("No.");
                            column(Amount; Amount) { }
                        }
                        trigger OnAfterGetRecord() begin CurrReport.Skip(); end;
                    }
                }
                requestpage
                {
                    layout { area(Content) { field(Details; ShowDetails) { } } }
                    trigger OnOpenPage() begin ShowDetails := true; end;
                }
                labels { Title = 'Sales', Comment = 'The title'; }
                rendering { layout(Standard) { Type = RDLC; } }
            }
            """));
        // A report's Item3 unpacks to dataset, request page, labels and layouts, with the first
        // and last parts ignored.
        var (_, dataset, requestPage, labels, layouts, _) = report.Item3;
        var customer = Assert.IsType<ReportDataItemElement.DataItem>(Assert.Single(dataset));
        Assert.Equal(("Customer", new ObjectReference(ObjectType.Table, Reference.NewName("Customer"))), (customer.Item1.Name, customer.Item2));
        // Only the first two elements are columns; the third is the nested Entry data item.
        Assert.Equal(new[] { "No.", "(* Balance 2)" }, customer.Item3.Take(2).Cast<ReportDataItemElement.Column>().Select(c => Show(c.Item2)));
        var entry = Assert.IsType<ReportDataItemElement.DataItem>(customer.Item3[2]);
        Assert.Equal("Amount", ((ReportDataItemElement.Column)Assert.Single(entry.Item3)).Item1.Name);
        Assert.IsType<Property.DataItemLinkProperty>(((Property.Properties)entry.Item4).Item.Head);
        // The data item's member list holds its one OnAfterGetRecord trigger.
        Assert.Single(Members(customer.Item5));
        // The request page keeps the keyword it was written with.
        Assert.Equal("requestpage", requestPage.Value.Keyword.Name);
        Assert.Equal("Details", ((PageControl.Field)((PageControl.Area)requestPage.Value.Layout.Value.Controls.Head).Item2.Head).Item1.Name);
        Assert.Single(Members(requestPage.Value.Triggers));
        // A label keeps its name, its text and, through its attributes, the optional Comment.
        Assert.Equal(("Title", "Sales", "The title"), (labels.Head.Name.Name, labels.Head.Text, labels.Head.Attributes.Value.Comment.Value));
        Assert.Equal("Standard", Assert.Single(layouts).Name.Name);
    }

    [Fact]
    public void A_query_gives_its_elements_and_an_xmlport_its_nodes()
    {
        var query = Assert.IsType<AlObject.Query>(Single("""
            query 13 Amounts
            {
                OrderBy = ascending(No, NameFilter), descending(Amount);
                elements
                {
                    dataitem(Customer; Customer)
                    {
                        column(No; "No.") { }
                        filter(NameFilter; Name) { }
                        dataitem(Entry; "Cust. Ledger Entry")
                        {
                            DataItemLink = "Customer No." = Customer."No.";
                            column(Amount; Amount) { Method = Sum; }
                        }
                    }
                }
            }
            """));
        // NameFilter takes no direction of its own and inherits ascending from the ascending(...)
        // group it is listed in.
        Assert.Equal(new[] { ("No", SortDirection.Ascending), ("NameFilter", SortDirection.Ascending), ("Amount", SortDirection.Descending) },
            Assert.IsType<Property.OrderByProperty>(((Property.Properties)query.Item3.Item1).Item.Head).Item.Item2.Select(o => (o.Item1.Name, o.Item2)));
        var customer = Assert.IsType<QueryElement.DataItem>(Assert.Single(query.Item3.Item2));
        Assert.Equal(new[] { "Column", "Filter", "DataItem" }, customer.Item3.Select(e => e.GetType().Name));
        Assert.Equal("No.", ((QueryElement.Column)customer.Item3[0]).Item2.Name);
        var link = Assert.IsType<Property.DataItemLinkProperty>(((Property.Properties)((QueryElement.DataItem)customer.Item3[2]).Item4).Item.Head).Item.Item2.Head;
        // Customer."No." written directly, without field(...), parses as a DataItemField naming
        // the data item and its field.
        var field = Assert.IsType<ConditionExpression.DataItemField>(link.Expression);
        Assert.Equal(("Customer", "No."), (field.Item1.Name, field.Item2.Name));

        var xmlport = Assert.IsType<AlObject.XmlPort>(Single("""
            xmlport 14 Export
            {
                schema
                {
                    textelement(Root)
                    {
                        tableelement(Customer; Customer)
                        {
                            fieldattribute(No; Customer."No.") { }
                            fieldelement(Name; Customer.Name) { }
                            textelement(Note) { trigger OnBeforePassVariable() begin Note := 'x'; end; }
                            textattribute(Kind) { }
                        }
                    }
                }
                requestpage { layout { area(Content) { } } }
            }
            """));
        var (_, schema, requestPage, _) = xmlport.Item3;
        var root = Assert.IsType<XmlPortNode.TextElement>(Assert.Single(schema));
        var table = Assert.IsType<XmlPortNode.TableElement>(Assert.Single(root.Item2));
        // The table element's children keep their source order, each kind as its own case.
        Assert.Equal(new[] { "FieldAttribute", "FieldElement", "TextElement", "TextAttribute" }, table.Item3.Select(n => n.GetType().Name));
        Assert.Equal("(. Customer No.)", Show(((XmlPortNode.FieldAttribute)table.Item3[0]).Item2));
        Assert.Single(Members(((XmlPortNode.TextElement)table.Item3[2]).Item4));
        // An empty area in the request page layout is still kept as an Area node.
        Assert.True(requestPage.Value.Layout.Value.Controls.Head.IsArea);
    }
}
