/*
 * Maps an ObjectType to the TranslationNodeKind of the same name, or to ValueNone for object types
 * with no translation node kind. Fifteen object types map to a kind. ControlAddIn, DotNet,
 * Interface, Entitlement and ReportLayout map to ValueNone, and any ObjectType value the switch
 * does not list throws MatchFailureException.
 */
using System;
using Microsoft.FSharp.Core;

namespace Vallavan.Syntax.Xliff;
/// <summary>
/// Supported types come back as ValueSome; for example, ObjectType.Report gives ValueSome
/// TranslationNodeKind.Report. The five unsupported types give ValueNone without throwing. Only an
/// ObjectType value that no arm names, such as an integer cast to ObjectType, reaches the throwing
/// default arm. A new ObjectType member therefore needs its own arm here, or mapping it will throw.
/// </summary>
public static class TranslationObjectType {

    /// <summary>
    /// Return None for types that we don't support like DotNet so that we don't parse them
    /// </summary>
    public static FSharpValueOption<TranslationNodeKind> tryObjectTypeToTranslationNodeKind(ObjectType objectType) =>
      objectType switch {
          ObjectType.Table => FSharpValueOption<TranslationNodeKind>.NewValueSome(TranslationNodeKind.Table),
          ObjectType.TableExtension => FSharpValueOption<TranslationNodeKind>.NewValueSome(TranslationNodeKind.TableExtension),
          ObjectType.Page => FSharpValueOption<TranslationNodeKind>.NewValueSome(TranslationNodeKind.Page),
          ObjectType.PageExtension => FSharpValueOption<TranslationNodeKind>.NewValueSome(TranslationNodeKind.PageExtension),
          ObjectType.Report => FSharpValueOption<TranslationNodeKind>.NewValueSome(TranslationNodeKind.Report),
          ObjectType.ReportExtension => FSharpValueOption<TranslationNodeKind>.NewValueSome(TranslationNodeKind.ReportExtension),
          ObjectType.Codeunit => FSharpValueOption<TranslationNodeKind>.NewValueSome(TranslationNodeKind.Codeunit),
          ObjectType.XmlPort => FSharpValueOption<TranslationNodeKind>.NewValueSome(TranslationNodeKind.XmlPort),
          ObjectType.Query => FSharpValueOption<TranslationNodeKind>.NewValueSome(TranslationNodeKind.Query),
          ObjectType.ControlAddIn => FSharpValueOption<TranslationNodeKind>.ValueNone,
          ObjectType.Enum => FSharpValueOption<TranslationNodeKind>.NewValueSome(TranslationNodeKind.Enum),
          ObjectType.EnumExtension => FSharpValueOption<TranslationNodeKind>.NewValueSome(TranslationNodeKind.EnumExtension),
          ObjectType.PageCustomization => FSharpValueOption<TranslationNodeKind>.NewValueSome(TranslationNodeKind.PageCustomization),
          ObjectType.PermissionSetExtension => FSharpValueOption<TranslationNodeKind>.NewValueSome(TranslationNodeKind.PermissionSetExtension),
          ObjectType.Profile => FSharpValueOption<TranslationNodeKind>.NewValueSome(TranslationNodeKind.Profile),
          ObjectType.DotNet => FSharpValueOption<TranslationNodeKind>.ValueNone,
          ObjectType.Interface => FSharpValueOption<TranslationNodeKind>.ValueNone,
          ObjectType.PermissionSet => FSharpValueOption<TranslationNodeKind>.NewValueSome(TranslationNodeKind.PermissionSet),
          ObjectType.Entitlement => FSharpValueOption<TranslationNodeKind>.ValueNone,
          ObjectType.ReportLayout => FSharpValueOption<TranslationNodeKind>.ValueNone,
          _ => throw new MatchFailureException("C:\\workspace\\repos\\vallavan-prism\\PrismForAL\\src\\Syntax\\TranslationId.fs", 381, 14)
      };
}
