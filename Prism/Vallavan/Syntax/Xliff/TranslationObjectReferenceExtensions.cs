/*
 * Extracts the node name from an object reference when TranslationNodeId.TryFromNameRef recognises
 * it, and otherwise returns ValueNone.
 */
using Microsoft.FSharp.Core;
using Vallavan.Syntax.Xliff;

namespace Vallavan.Syntax.Xliff;
public static class TranslationObjectReferenceExtensions {
    public static FSharpValueOption<string> TryGetNodeName(ObjectReference nameRef) {
        // Only the Name of the parsed id is kept; its kind is dropped.
        if (TranslationNodeId.TryFromNameRef(nameRef) is var res && res.Tag == FSharpValueOption<TranslationNodeId>.Tags.ValueSome) {
            return FSharpValueOption<string>.NewValueSome(res.Item.Name);
        }
        else {
            return FSharpValueOption<string>.ValueNone;
        }
    }
}
