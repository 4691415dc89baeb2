/*
 * Decides whether an entry in an object index answers a given search, and renders any entry as a
 * short readable label. Both members dispatch on the entry's integer Tag, cast `this` to the
 * concrete case class for that tag, and read the declaration node carried in its `item`. `Matches`
 * pairs each searchable entry kind with exactly one search Tag, or two for fields, and compares
 * names ordinally while ignoring case. Key entries instead compare lists of identifiers through
 * helper functions. Any entry/search pairing not listed in `Matches` yields false, while
 * `ToString` throws for a tag it does not know.
 */
namespace Vallavan.Index;
using System;
using System.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Vallavan.Syntax;
using Vallavan.Workspace;


public abstract partial class ObjectIndexSearchResult<c> : global::System.IEquatable<ObjectIndexSearchResult<c>>, global::System.Collections.IStructuralEquatable
{
    /// <summary>
    /// Returns true only when this entry's kind and the search's kind form one of the pairings
    /// below and the carried value agrees. Because entry Tags and search Tags are separate
    /// numberings, each case checks `search.Tag` before the cast to the search's case class, so the
    /// cast can never fail.
    /// </summary>
    public bool Matches(ObjectIndexSearch search)
    {
        // The order of the cases carries no meaning. Each entry Tag appears at most once, and tags
        // with no case go straight to the final `return false`.
        switch (this.Tag)
        {
            // A procedure entry (Tag 0) answers only a search with Tag 2, compared by the
            // procedure's identifier name.
            case 0:
                {
                    ObjectIndexSearchResult<c>.ProcedureIndex procedureIndex = (ObjectIndexSearchResult<c>.ProcedureIndex)this;
                    if (search.Tag == 2)
                    {
                        ObjectIndexSearch.ProcedureSearch procedureSearch = (ObjectIndexSearch.ProcedureSearch)search;
                        string item = procedureSearch.item1;
                        ProcedureIndexNode<c> item2 = procedureIndex.item;
                        Identifier identifier = item2.identifier;
                        // The ordinal, case-insensitive comparison means a search for "postsales"
                        // matches a procedure declared as "PostSales". Names that differ in any
                        // other way, such as by surrounding whitespace, do not match.
                        return string.Equals(identifier.Name, item, StringComparison.OrdinalIgnoreCase);
                    }

                    // A procedure entry paired with any other kind of search leaves the switch and
                    // ends in `return false`.
                    break;
                }
            // A variable entry (Tag 5) answers a search with Tag 1. Its name is read through the
            // `IDeclarationIndexNode<c>.Identifier` interface member rather than an `identifier`
            // field, as several other node types below also require.
            case 5:
                {
                    ObjectIndexSearchResult<c>.VariableIndex variableIndex = (ObjectIndexSearchResult<c>.VariableIndex)this;
                    if (search.Tag == 1)
                    {
                        ObjectIndexSearch.VariableSearch variableSearch = (ObjectIndexSearch.VariableSearch)search;
                        string item3 = variableSearch.item;
                        VariableIndexNode<c> item4 = variableIndex.item;
                        Identifier identifier = ((IDeclarationIndexNode<c>)item4).Identifier;
                        return string.Equals(identifier.Name, item3, StringComparison.OrdinalIgnoreCase);
                    }

                    break;
                }
            // A trigger entry (Tag 10) answers only a search with Tag 4, by identifier name.
            case 10:
                {
                    ObjectIndexSearchResult<c>.TriggerIndex triggerIndex = (ObjectIndexSearchResult<c>.TriggerIndex)this;
                    if (search.Tag == 4)
                    {
                        ObjectIndexSearch.TriggerSearch triggerSearch = (ObjectIndexSearch.TriggerSearch)search;
                        string item5 = triggerSearch.item;
                        TriggerIndexNode<c> item6 = triggerIndex.item;
                        Identifier identifier = item6.identifier;
                        return string.Equals(identifier.Name, item5, StringComparison.OrdinalIgnoreCase);
                    }

                    break;
                }
            // A field entry (Tag 11) is the only kind that answers two kinds of search: by name
            // (Tag 5) or by field number (Tag 6).
            case 11:
                {
                    ObjectIndexSearchResult<c>.FieldIndex fieldIndex = (ObjectIndexSearchResult<c>.FieldIndex)this;
                    switch (search.Tag)
                    {
                        case 5:
                            {
                                ObjectIndexSearch.FieldSearch fieldSearch = (ObjectIndexSearch.FieldSearch)search;
                                string item9 = fieldSearch.item;
                                FieldIndexNode<c> item10 = fieldIndex.item;
                                Identifier identifier = ((IDeclarationIndexNode<c>)item10).Identifier;
                                return string.Equals(identifier.Name, item9, StringComparison.OrdinalIgnoreCase);
                            }
                        // Number search compares the node's `index` with the searched integer
                        // exactly. For example, a search for 10 matches a field whose `index` is
                        // 10, whatever its name is.
                        case 6:
                            {
                                ObjectIndexSearch.FieldNumberSearch fieldNumberSearch = (ObjectIndexSearch.FieldNumberSearch)search;
                                int item7 = fieldNumberSearch.item;
                                FieldIndexNode<c> item8 = fieldIndex.item;
                                return item8.index == item7;
                            }
                    }

                    // A field entry paired with a search Tag other than 5 or 6 falls out of the
                    // inner switch and ends in false.
                    break;
                }
            // A field modification entry (Tag 12) answers the same name search (Tag 5) as a field
            // entry does. So one field-name search can match both a field's declaration and a
            // modification of that field, but a number search never matches a modification.
            case 12:
                {
                    ObjectIndexSearchResult<c>.FieldModificationIndex fieldModificationIndex = (ObjectIndexSearchResult<c>.FieldModificationIndex)this;
                    if (search.Tag == 5)
                    {
                        ObjectIndexSearch.FieldSearch fieldSearch2 = (ObjectIndexSearch.FieldSearch)search;
                        string item11 = fieldSearch2.item;
                        FieldModificationIndexNode<c> item12 = fieldModificationIndex.item;
                        Identifier identifier = ((IDeclarationIndexNode<c>)item12).Identifier;
                        return string.Equals(identifier.Name, item11, StringComparison.OrdinalIgnoreCase);
                    }

                    break;
                }
            // A key entry (Tag 15) answers a search with Tag 0, which carries a list of
            // identifiers rather than one name.
            case 15:
                {
                    ObjectIndexSearchResult<c>.KeyIndex keyIndex = (ObjectIndexSearchResult<c>.KeyIndex)this;
                    if (search.Tag == 0)
                    {
                        ObjectIndexSearch.KeySearch keySearch = (ObjectIndexSearch.KeySearch)search;
                        FSharpList<Identifier> item13 = keySearch.item;
                        KeyIndexNode<c> item14 = keyIndex.item;
                        // The same conversion, `CamlCaseIdentifier`, is applied to both the
                        // searched identifiers and the key's `fields`, so the two string lists are
                        // normalised alike before they are compared.
                        FSharpFunc<Identifier, string> mapping = FSharpFunc<Identifier, string>.FromConverter(ReportIndexHelpers.ObjectIndex.CamlCaseIdentifier);
                        FSharpList<string> target = global::Microsoft.FSharp.Collections.ListModule.Map(mapping, item14.fields);
                        FSharpList<string> source = global::Microsoft.FSharp.Collections.ListModule.Map(mapping, item13);
                        // The searched list is passed as `source` and the key's field list as
                        // `target`. Whether the comparison depends on order or length is decided
                        // inside `ReportIndexHelpers.ObjectIndex.Matches`, not here.
                        return ReportIndexHelpers.ObjectIndex.Matches(source, target);
                    }

                    break;
                }
            // A property entry (Tag 7) answers only a search with Tag 3, by identifier name.
            case 7:
                {
                    ObjectIndexSearchResult<c>.PropertyIndex propertyIndex = (ObjectIndexSearchResult<c>.PropertyIndex)this;
                    if (search.Tag == 3)
                    {
                        ObjectIndexSearch.PropertySearch propertySearch = (ObjectIndexSearch.PropertySearch)search;
                        string item15 = propertySearch.item;
                        PropertyIndexNode<c> item16 = propertyIndex.item;
                        Identifier identifier = item16.identifier;
                        return string.Equals(identifier.Name, item15, StringComparison.OrdinalIgnoreCase);
                    }

                    break;
                }
            // A page control entry (Tag 19) answers a search with Tag 7. Its name comes from the
            // `IDeclarationIndexNode<c>` interface member.
            case 19:
                {
                    ObjectIndexSearchResult<c>.PageControlIndex pageControlIndex = (ObjectIndexSearchResult<c>.PageControlIndex)this;
                    if (search.Tag == 7)
                    {
                        ObjectIndexSearch.PageControlSearch pageControlSearch = (ObjectIndexSearch.PageControlSearch)search;
                        string item17 = pageControlSearch.item;
                        PageControlIndexNode<c> item18 = pageControlIndex.item;
                        Identifier identifier = ((IDeclarationIndexNode<c>)item18).Identifier;
                        return string.Equals(identifier.Name, item17, StringComparison.OrdinalIgnoreCase);
                    }

                    break;
                }
            // A page control change entry (Tag 20) answers only a search with Tag 8. It does not
            // answer the page control search (Tag 7), so declarations and changes are found
            // separately.
            case 20:
                {
                    ObjectIndexSearchResult<c>.PageControlChangeIndex pageControlChangeIndex = (ObjectIndexSearchResult<c>.PageControlChangeIndex)this;
                    if (search.Tag == 8)
                    {
                        ObjectIndexSearch.PageControlChangeSearch pageControlChangeSearch = (ObjectIndexSearch.PageControlChangeSearch)search;
                        string item19 = pageControlChangeSearch.item;
                        PageControlChangeIndexNode<c> item20 = pageControlChangeIndex.item;
                        Identifier identifier = ((IDeclarationIndexNode<c>)item20).Identifier;
                        return string.Equals(identifier.Name, item19, StringComparison.OrdinalIgnoreCase);
                    }

                    break;
                }
            // A page action entry (Tag 21) answers a search with Tag 9, reading its name from the
            // node's own `Identifier` property.
            case 21:
                {
                    ObjectIndexSearchResult<c>.PageActionIndex pageActionIndex = (ObjectIndexSearchResult<c>.PageActionIndex)this;
                    if (search.Tag == 9)
                    {
                        ObjectIndexSearch.PageActionSearch pageActionSearch = (ObjectIndexSearch.PageActionSearch)search;
                        string item21 = pageActionSearch.item;
                        PageActionIndexNode<c> item22 = pageActionIndex.item;
                        Identifier identifier = item22.Identifier;
                        return string.Equals(identifier.Name, item21, StringComparison.OrdinalIgnoreCase);
                    }

                    break;
                }
            // A page action change entry (Tag 22) answers only a search with Tag 10, by the name
            // exposed through the interface.
            case 22:
                {
                    ObjectIndexSearchResult<c>.PageActionChangeIndex pageActionChangeIndex = (ObjectIndexSearchResult<c>.PageActionChangeIndex)this;
                    if (search.Tag == 10)
                    {
                        ObjectIndexSearch.PageActionChangeSearch pageActionChangeSearch = (ObjectIndexSearch.PageActionChangeSearch)search;
                        string item23 = pageActionChangeSearch.item;
                        PageActionChangeIndexNode<c> item24 = pageActionChangeIndex.item;
                        Identifier identifier = ((IDeclarationIndexNode<c>)item24).Identifier;
                        return string.Equals(identifier.Name, item23, StringComparison.OrdinalIgnoreCase);
                    }

                    break;
                }
            // A request page entry (Tag 25) carries nothing to compare. Any search with Tag 11
            // matches it, and no other search does.
            case 25:
                if (search.Tag == 11)
                {
                    return true;
                }

                break;
            // A report data item entry (Tag 27) answers a search with Tag 12, by identifier name.
            case 27:
                {
                    ObjectIndexSearchResult<c>.ReportDataItemIndex reportDataItemIndex = (ObjectIndexSearchResult<c>.ReportDataItemIndex)this;
                    if (search.Tag == 12)
                    {
                        ObjectIndexSearch.ReportDataItemSearch reportDataItemSearch = (ObjectIndexSearch.ReportDataItemSearch)search;
                        string item25 = reportDataItemSearch.item;
                        ReportDataItemIndexNode<c> item26 = reportDataItemIndex.item;
                        Identifier identifier = item26.identifier;
                        return string.Equals(identifier.Name, item25, StringComparison.OrdinalIgnoreCase);
                    }

                    break;
                }
            // A query column entry (Tag 33) answers only a search with Tag 13.
            case 33:
                {
                    ObjectIndexSearchResult<c>.QueryColumnIndex queryColumnIndex = (ObjectIndexSearchResult<c>.QueryColumnIndex)this;
                    if (search.Tag == 13)
                    {
                        ObjectIndexSearch.QueryColumnSearch queryColumnSearch = (ObjectIndexSearch.QueryColumnSearch)search;
                        string item27 = queryColumnSearch.item;
                        QueryColumnIndexNode<c> item28 = queryColumnIndex.item;
                        Identifier identifier = item28.identifier;
                        return string.Equals(identifier.Name, item27, StringComparison.OrdinalIgnoreCase);
                    }

                    break;
                }
            // A query filter entry (Tag 34) answers only a search with Tag 14.
            case 34:
                {
                    ObjectIndexSearchResult<c>.QueryFilterIndex queryFilterIndex = (ObjectIndexSearchResult<c>.QueryFilterIndex)this;
                    if (search.Tag == 14)
                    {
                        ObjectIndexSearch.QueryFilterSearch queryFilterSearch = (ObjectIndexSearch.QueryFilterSearch)search;
                        string item29 = queryFilterSearch.item;
                        QueryFilterIndexNode<c> item30 = queryFilterIndex.item;
                        Identifier identifier = item30.identifier;
                        return string.Equals(identifier.Name, item29, StringComparison.OrdinalIgnoreCase);
                    }

                    break;
                }
            // An enum value entry (Tag 16) answers a search with Tag 15. It sits last only by
            // position, because switch order does not affect which case runs.
            case 16:
                {
                    ObjectIndexSearchResult<c>.EnumValueIndex enumValueIndex = (ObjectIndexSearchResult<c>.EnumValueIndex)this;
                    if (search.Tag == 15)
                    {
                        ObjectIndexSearch.EnumValueSearch enumValueSearch = (ObjectIndexSearch.EnumValueSearch)search;
                        string item31 = enumValueSearch.item;
                        EnumValueIndexNode<c> item32 = enumValueIndex.item;
                        Identifier identifier = item32.identifier;
                        return string.Equals(identifier.Name, item31, StringComparison.OrdinalIgnoreCase);
                    }

                    break;
                }
        }

        // Reached for mismatched pairings and for every entry Tag without a case, such as 1, 2, 6
        // or 13. So those entry kinds never match any search.
        return false;
    }

    /// <summary>
    /// Builds a label of the form "Kind(Name)", where Name is the declaration's identifier, read
    /// either from a field, through an interface, or through a cast to
    /// `AbstractDeclarationIndexNode&lt;c&gt;` depending on the node type. Tags 2, 3, 4, 25 and 26
    /// give fixed text with no name. Tag 19 takes its prefix from the node's `Kind`, so the label
    /// varies with the control. Tag 24 uses a null-conditional read, so a missing identifier yields
    /// "PageViewChangeIndex()". Tag 30 takes its name from the node's `Declaration`. Any tag
    /// outside 0–39 throws `ArgumentOutOfRangeException`.
    /// </summary>
    public override string ToString() =>
        Tag switch
        {
            0 => $"ProcedureIndex({((ProcedureIndex)this).item.identifier.Name})",
            1 => $"EventIndex({((EventIndex)this).item.identifier.Name})",
            2 => "AnnotationIndex",
            3 => "TypeDefinitionIndex",
            4 => "ReturnTypeIndex",
            5 => $"VariableIndex({((VariableIndex)this).item.identifier.Name})",
            6 => $"ParameterIndex({((ParameterIndex)this).item.identifier.Name})",
            7 => $"PropertyIndex({((PropertyIndex)this).item.identifier.Name})",
            8 => $"ConditionIndex({((ConditionIndex)this).item.identifier.Name})",
            9 => $"TableRelationIndex({((TableRelationIndex)this).item.identifier.Name})",
            10 => $"TriggerIndex({((TriggerIndex)this).item.identifier.Name})",
            11 => $"FieldIndex({((IDeclarationIndexNode<c>)((FieldIndex)this).item).Identifier.Name})",
            12 => $"FieldModificationIndex({((IDeclarationIndexNode<c>)((FieldModificationIndex)this).item).Identifier.Name})",
            13 => $"FieldGroup({((FieldGroupIndex)this).item.identifier.Name})",
            14 => $"FieldGroupModification({((AbstractDeclarationIndexNode<c>)((FieldGroupModificationIndex)this).item).identifier.Name})",
            15 => $"KeyIndex({((KeyIndex)this).item.identifier.Name})",
            16 => $"EnumValueIndex({((EnumValueIndex)this).item.identifier.Name})",
            17 => $"DotnetAssemblyIndex({((DotNetAssemblyIndex)this).item.identifier.Name})",
            18 => $"DotnetTypeIndex({((DotNetTypeIndex)this).item.identifier.Name})",
            19 => $"{((PageControlIndex)this).item.Kind}Index({((IDeclarationIndexNode<c>)((PageControlIndex)this).item).Identifier.Name})",
            20 => $"PageControlChangeIndex({((IDeclarationIndexNode<c>)((PageControlChangeIndex)this).item).Identifier.Name})",
            21 => $"PageActionIndex({((PageActionIndex)this).item.Identifier.Name})",
            22 => $"PageActionChangeIndex({((IDeclarationIndexNode<c>)((PageActionChangeIndex)this).item).Identifier.Name})",
            23 => "PageViewIndex(" + ((PageViewIndex)this).item.identifier.Name + ")",
            24 => "PageViewChangeIndex(" + ((PageViewChangeIndex)this).item.Identifier?.Value.Name + ")",
            25 => "RequestPageIndex()",
            26 => "ReportExtensionRequestPageIndex()",
            27 => $"ReportDataItemIndex({((ReportDataItemIndex)this).item.identifier.Name})",
            28 => $"ReportLayoutIndex({((ReportLayoutIndex)this).item.identifier.Name})",
            29 => $"ReportLabelIndex({((ReportLabelIndex)this).item.identifier.Name})",
            30 => $"ReportChange({((ReportChangeIndex)this).item.Declaration.Identifier.Name})",
            31 => $"ReportColumnIndex({((ReportColumnIndex)this).item.identifier.Name})",
            32 => $"QueryDataItemIndex({((QueryDataItemIndex)this).item.identifier.Name})",
            33 => $"QueryColumnIndex({((QueryColumnIndex)this).item.identifier.Name})",
            34 => $"QueryFilterIndex({((QueryFilterIndex)this).item.identifier.Name})",
            35 => $"XmlPortTableElementIndex({((XmlPortTableElementIndex)this).item.identifier.Name})",
            36 => $"XmlPortTextElementIndex({((XmlPortTextElementIndex)this).item.identifier.Name})",
            37 => $"XmlPortFieldElementIndex({((XmlPortFieldElementIndex)this).item.identifier.Name})",
            38 => $"XmlPortTextAttributeIndex({((XmlPortTextAttributeIndex)this).item.identifier.Name})",
            39 => $"XmlPortFieldAttributeIndex({((XmlPortFieldAttributeIndex)this).item.identifier.Name})",
            _ => throw new ArgumentOutOfRangeException("index"),
        };
}
