using FSharp.Text.Parsing;
using Microsoft.FSharp.Core;
using Vallavan.Syntax;

namespace Vallavan.ALParser;

// One symbol of a rule: its value and its first and last token.
internal readonly record struct Sym(object Value, Token First, Token Last);

// The IParseState a surviving reduction action reads: the values and places of its rule's symbols (1-based),
// and the parse's local store (where the compilation unit's offset is kept).
internal sealed class RuleState : IParseState
{
    readonly Sym[] symbols;
    public IDictionary<string, object> ParserLocalStore { get; }
    public RuleState(IDictionary<string, object> store, Sym[] symbols) { ParserLocalStore = store; this.symbols = symbols; }
    public object GetInput(int index) => symbols[index - 1].Value;
    public FSharp.Text.Lexing.Position InputStartPosition(int index) { var t = symbols[index - 1].First; return new(t.Line, t.Column, t.Start); }
    public FSharp.Text.Lexing.Position InputEndPosition(int index) { var t = symbols[index - 1].Last; return new(t.Line, t.Column, t.Stop); }
}

// The surviving keyword-as-identifier actions, one for each token they name (T_<KEYWORD>, T_PROPERTYTYPE_<KIND>).
internal static class KeywordIdentifiers
{
    public static readonly Dictionary<string, FSharpFunc<IParseState, object>> ByToken = new()
    {
        ["T_ACTION"] = new Parser.ActionKeywordIdentifier(), ["T_ACTIONS"] = Parser.ActionsAsIdentifier.Instance, ["T_ADD"] = Parser.AddIdentifier.Instance,
        ["T_ADDBEFORE"] = Parser.AddBeforeAsIdentifier.Instance, ["T_ADDFIRST"] = Parser.AddFirstIdentifier.Instance, ["T_ADDLAST"] = Parser.AddLastIdentifier.Instance,
        ["T_AND"] = Parser.AndIdentifier.Instance, ["T_AREA"] = Parser.AreaIdentifier.Instance, ["T_ARRAY"] = new Parser.ArrayKeywordIdentifier(),
        ["T_AS"] = Parser.AsIdentifier.Instance, ["T_ASCENDING"] = new Parser.AscendingKeywordIdentifier(), ["T_ASSEMBLY"] = new Parser.AssemblyKeywordIdentifier(),
        ["T_ASSERTERROR"] = new Parser.AssertErrorKeywordIdentifier(), ["T_CASE"] = Parser.CaseAsIdentifier.Instance, ["T_CHARTPART"] = Parser.ChartPartAsIdentifier.Instance,
        ["T_CODEUNIT"] = Parser.CodeunitAsIdentifier.Instance, ["T_COLUMN"] = Parser.ColumnAsIdentifier.Instance, ["T_CONST"] = new Parser.ConstKeywordIdentifier(),
        ["T_CONTROLADDIN"] = Parser.ControlAddInIdentifier.Instance, ["T_CUEGROUP"] = Parser.CueGroupIdentifier.Instance, ["T_CUSTOMIZES"] = new Parser.CustomizesKeywordIdentifier(),
        ["T_DATAITEM"] = Parser.DataItemIdentifier.Instance, ["T_DATASET"] = Parser.DatasetKeywordIdentifier.Instance, ["T_DESCENDING"] = Parser.DescendingIdentifier.Instance,
        ["T_DIV"] = new Parser.DivKeywordIdentifier(), ["T_DOTNET"] = new Parser.DotNetKeywordIdentifier(), ["T_DOWNTO"] = Parser.DownToIdentifier.Instance,
        ["T_ELEMENTS"] = Parser.ElementsIdentifier.Instance, ["T_ELSE"] = new Parser.ElseKeywordIdentifier(), ["T_END"] = Parser.EndIdentifier.Instance,
        ["T_ENTITLEMENT"] = Parser.EntitlementKeywordIdentifier.Instance, ["T_ENUM"] = Parser.EnumKeywordIdentifier.Instance, ["T_ENUMEXTENSION"] = Parser.EnumExtensionKeywordIdentifier.Instance,
        ["T_EVENT"] = Parser.bfq.ebf, ["T_EXIST"] = Parser.ExistIdentifier.Instance, ["T_EXIT"] = Parser.ExitKeywordIdentifier.Instance,
        ["T_EXTENDS"] = Parser.ExtendsAsIdentifier.Instance, ["T_FIELD"] = Parser.FieldKeywordIdentifier.Instance, ["T_FIELDATTRIBUTE"] = Parser.FieldAttributeKeywordIdentifier.Instance,
        ["T_FIELDELEMENT"] = Parser.FieldElementIdentifier.Instance, ["T_FIELDGROUP"] = Parser.FieldGroupKeywordIdentifier.Instance, ["T_FIELDGROUPS"] = Parser.FieldGroupsIdentifier.Instance,
        ["T_FIELDS"] = new Parser.FieldsKeywordIdentifier(), ["T_FILEUPLOADACTION"] = Parser.FileUploadActionKeywordIdentifier.Instance, ["T_FILTER"] = Parser.FilterAsIdentifier.Instance,
        ["T_FIXED"] = Parser.FixedKeywordIdentifier.Instance, ["T_FOR"] = new Parser.ForKeywordIdentifier(), ["T_FOREACH"] = Parser.ForeachKeywordIdentifier.Instance,
        ["T_GRID"] = Parser.GridKeywordIdentifier.Instance, ["T_GROUP"] = new Parser.GroupKeywordIdentifier(), ["T_ID"] = Parser.IdKeywordIdentifier.Instance,
        ["T_IF"] = Parser.IfIdentifier.Instance, ["T_IMPLEMENTS"] = new Parser.ImplementsKeywordIdentifier(), ["T_IN"] = Parser.InIdentifier.Instance,
        ["T_INTERFACE"] = Parser.InterfaceKeywordIdentifier.Instance, ["T_INTERNAL"] = Parser.InternalIdentifier.Instance, ["T_IS"] = Parser.IsKeywordIdentifier.Instance,
        ["T_KEY"] = Parser.KeyIdentifier.Instance, ["T_LABEL"] = Parser.LabelKeywordIdentifier.Instance, ["T_LABELS"] = Parser.LabelsIdentifier.Instance,
        ["T_LAYOUT"] = Parser.LayoutKeywordIdentifier.Instance, ["T_LOCAL"] = Parser.LocalKeywordIdentifier.Instance, ["T_LOOKUP"] = Parser.LookupKeywordIdentifier.Instance,
        ["T_MAX"] = Parser.MaxAsIdentifier.Instance, ["T_MIN"] = Parser.MinKeywordIdentifier.Instance, ["T_MOD"] = Parser.ModKeywordIdentifier.Instance,
        ["T_MODIFY"] = new Parser.ModifyKeywordIdentifier(), ["T_MOVEAFTER"] = Parser.MoveAfterKeywordIdentifier.Instance, ["T_MOVEBEFORE"] = new Parser.MoveBeforeKeywordIdentifier(),
        ["T_MOVEFIRST"] = new Parser.MoveFirstKeywordIdentifier(), ["T_NAMESPACE"] = Parser.NamespaceKeywordIdentifier.Instance, ["T_NOT"] = Parser.NotIdentifier.Instance,
        ["T_OPTION"] = Parser.OptionKeywordIdentifier.Instance, ["T_OR"] = Parser.OrAsIdentifier.Instance, ["T_PAGE"] = Parser.PageKeywordIdentifier.Instance,
        ["T_PAGECUSTOMIZATION"] = Parser.PageCustomizationAsIdentifier.Instance, ["T_PERMISSIONSETEXTENSION"] = new Parser.PermissionSetExtensionKeywordIdentifier(), ["T_PROFILE"] = Parser.ProfileKeywordIdentifier.Instance,
        ["T_PROFILEEXTENSION"] = Parser.ProfileExtensionKeywordIdentifier.Instance, ["T_PROPERTYTYPE_BOOLEAN"] = Parser.PropertyTypeBooleanIdentifier.Instance, ["T_PROPERTYTYPE_CALCFORMULA"] = Parser.PropertyTypeCalcFormulaIdentifier.Instance,
        ["T_PROPERTYTYPE_CLIENTSIDEBOOLEANEXPRESSION"] = Parser.PropertyTypeClientSideBooleanExpressionIdentifier.Instance, ["T_PROPERTYTYPE_COMMASEPARATEDENUMLITERALS"] = new Parser.CommaSeparatedEnumLiteralsPropertyTypeIdentifier(), ["T_PROPERTYTYPE_COMMASEPARATEDFIELDS"] = Parser.CommaSeparatedFieldsPropertyTypeAsIdentifier.Instance,
        ["T_PROPERTYTYPE_COMMASEPARATEDIDENTIFIEREQUALSSTRINGLIST"] = Parser.PropertyTypeCommaSeparatedIdentifierEqualsStringListKeywordIdentifier.Instance, ["T_PROPERTYTYPE_COMMASEPARATEDIDENTIFIERORLITERAL"] = Parser.PropertyTypeCommaSeparatedIdentifierOrLiteralKeywordIdentifier.Instance, ["T_PROPERTYTYPE_COMMASEPARATEDREFERENCES"] = Parser.PropertyTypeCommaSeparatedReferencesKeywordIdentifier.Instance,
        ["T_PROPERTYTYPE_DATAITEMLINK"] = Parser.PropertyTypeDataItemLinkKeywordIdentifier.Instance, ["T_PROPERTYTYPE_DECIMALPLACES"] = Parser.PropertyTypeDecimalPlacesIdentifier.Instance, ["T_PROPERTYTYPE_ENUMLITERAL"] = Parser.PropertyTypeEnumLiteralIdentifier.Instance,
        ["T_PROPERTYTYPE_FILTERS"] = Parser.PropertyTypeFiltersKeywordIdentifier.Instance, ["T_PROPERTYTYPE_IMAGE"] = Parser.PropertyTypeImageKeywordIdentifier.Instance, ["T_PROPERTYTYPE_INT32LITERAL"] = Parser.PropertyTypeInt32LiteralIdentifier.Instance,
        ["T_PROPERTYTYPE_INTEGEREXPRESSION"] = Parser.PropertyTypeIntegerExpressionKeywordIdentifier.Instance, ["T_PROPERTYTYPE_INTERFACEIMPLEMENTATIONS"] = Parser.PropertyTypeInterfaceImplementationsIdentifier.Instance, ["T_PROPERTYTYPE_LABEL"] = Parser.PropertyTypeLabelIdentifier.Instance,
        ["T_PROPERTYTYPE_LABELORENUMLITERAL"] = new Parser.LabelOrEnumLiteralPropertyTypeIdentifier(), ["T_PROPERTYTYPE_LITERAL"] = new Parser.LiteralPropertyTypeIdentifier(), ["T_PROPERTYTYPE_LITERALORENUMLITERAL"] = Parser.PropertyTypeLiteralOrEnumLiteralIdentifier.Instance,
        ["T_PROPERTYTYPE_MEMBERREFERENCE"] = new Parser.MemberReferencePropertyTypeIdentifier(), ["T_PROPERTYTYPE_MULTILANGUAGE"] = Parser.MultiLanguagePropertyTypeAsIdentifier.Instance, ["T_PROPERTYTYPE_OBJECTREFERENCE"] = new Parser.ObjectReferencePropertyTypeIdentifier(),
        ["T_PROPERTYTYPE_OPTIONVALUES"] = new Parser.OptionValuesPropertyTypeIdentifier(), ["T_PROPERTYTYPE_ORDERBY"] = Parser.PropertyTypeOrderByKeywordIdentifier.Instance, ["T_PROPERTYTYPE_PAGEFIELDREFERENCE"] = new Parser.PageFieldReferencePropertyTypeAsIdentifier(),
        ["T_PROPERTYTYPE_PERMISSION"] = new Parser.PermissionPropertyTypeIdentifier(), ["T_PROPERTYTYPE_REFERENCE"] = Parser.PropertyTypeReferenceKeywordIdentifier.Instance, ["T_PROPERTYTYPE_STRINGLITERAL"] = Parser.PropertyTypeStringLiteralKeywordIdentifier.Instance,
        ["T_PROPERTYTYPE_STYLEEXPRESSION"] = Parser.PropertyTypeStyleExpressionKeywordIdentifier.Instance, ["T_PROPERTYTYPE_TABLEFILTER"] = Parser.TableFilterPropertyTypeAsIdentifier.Instance, ["T_PROPERTYTYPE_TABLERELATION"] = Parser.PropertyTypeTableRelationKeywordIdentifier.Instance,
        ["T_PROPERTYTYPE_TABLEVIEW"] = new Parser.TableViewPropertyTypeIdentifier(), ["T_PROPERTYTYPE_TEXTEXPRESSION"] = new Parser.TextExpressionPropertyTypeIdentifier(), ["T_PROTECTED"] = Parser.ProtectedKeywordIdentifier.Instance,
        ["T_QUERY"] = Parser.QueryIdentifier.Instance, ["T_RECORD"] = new Parser.RecordKeywordIdentifier(), ["T_RENDERING"] = new Parser.RenderingKeywordIdentifier(),
        ["T_REPEAT"] = Parser.RepeatIdentifier.Instance, ["T_REPEATER"] = new Parser.RepeaterKeywordIdentifier(), ["T_REPORT"] = new Parser.ReportKeywordIdentifier(),
        ["T_REPORTEXTENSION"] = new Parser.ReportExtensionKeywordIdentifier(), ["T_REQUESTPAGE"] = new Parser.RequestPageKeywordIdentifier(), ["T_SCHEMA"] = Parser.SchemaIdentifier.Instance,
        ["T_SEPARATOR"] = Parser.SeparatorAsIdentifier.Instance, ["T_SORTING"] = Parser.SortingKeywordIdentifier.Instance, ["T_SUM"] = new Parser.SumKeywordIdentifier(),
        ["T_SYSTEM"] = new Parser.SystemKeywordIdentifier(), ["T_SYSTEMACTION"] = new Parser.SystemActionKeywordIdentifier(), ["T_SYSTEMPART"] = new Parser.SystemPartKeywordIdentifier(),
        ["T_TABLE"] = new Parser.TableKeywordIdentifier(), ["T_TABLEDATA"] = Parser.TableDataKeywordIdentifier.Instance, ["T_TABLEELEMENT"] = Parser.TableElementKeywordIdentifier.Instance,
        ["T_TABLEEXTENSION"] = Parser.TableExtensionAsIdentifier.Instance, ["T_TEMPORARY"] = Parser.TemporaryKeywordIdentifier.Instance, ["T_TESTPAGE"] = Parser.TestPageKeywordIdentifier.Instance,
        ["T_TESTREQUESTPAGE"] = new Parser.TestRequestPageKeywordIdentifier(), ["T_TEXTATTRIBUTE"] = new Parser.TextAttributeKeywordIdentifier(), ["T_TEXTCONST"] = new Parser.TextConstKeywordIdentifier(),
        ["T_TEXTELEMENT"] = Parser.TextElementIdentifier.Instance, ["T_THEN"] = new Parser.ThenKeywordIdentifier(), ["T_TO"] = Parser.ToKeywordIdentifier.Instance,
        ["T_TRIGGER"] = Parser.TriggerAsIdentifier.Instance, ["T_TYPE"] = new Parser.TypeKeywordIdentifier(), ["T_UNTIL"] = Parser.UntilAsIdentifier.Instance,
        ["T_UPPERLIMIT"] = Parser.UpperLimitAsIdentifier.Instance, ["T_USING"] = Parser.UsingIdentifier.Instance, ["T_VIEW"] = Parser.ViewAsIdentifier.Instance,
        ["T_VIEWS"] = new Parser.ViewsKeywordIdentifier(), ["T_WHERE"] = new Parser.WhereKeywordIdentifier(), ["T_WHILE"] = new Parser.WhileKeywordIdentifier(),
        ["T_WITH"] = Parser.WithIdentifier.Instance, ["T_XMLPORT"] = new Parser.KeywordIdentifierAction(), ["T_XOR"] = new Parser.XorKeywordIdentifier(),
    };
}
