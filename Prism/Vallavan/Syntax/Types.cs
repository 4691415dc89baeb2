// Part of the AL syntax tree; F# union/record shapes as the callers use them.
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Vallavan.Syntax;

// The type of a variable, parameter, return value or field.
[Serializable]
public partial class TypeDefinition
{
    /// <summary>
    /// These are the numbers that Tag returns for each case. The case constructors pass them to the
    /// base as bare literals, such as base(34) in TypeText, not through these constants. Changing a
    /// value here without changing the matching base(...) call would make Tag disagree with Tags
    /// and break any switch on Tag.
    /// </summary>
    public static class Tags
    {
        public const int TypeAction = 0;
        public const int TypeBlob = 1;
        public const int TypeDate = 2;
        public const int TypeTime = 3;
        public const int TypeInteger = 4;
        public const int TypeBoolean = 5;
        public const int TypeDateTime = 6;
        public const int TypeDecimal = 7;
        public const int TypeByte = 8;
        public const int TypeRecordRef = 9;
        public const int TypeGUID = 10;
        public const int TypeDialog = 11;
        public const int TypeExecutionMode = 12;
        public const int TypeDateFormula = 13;
        public const int TypeOption = 14;
        public const int TypeTableFilter = 15;
        public const int TypeTransactionModel = 16;
        public const int TypeTransactionType = 17;
        public const int TypeClientType = 18;
        public const int TypeVariant = 19;
        public const int TypeInStream = 20;
        public const int TypeOutStream = 21;
        public const int TypeFieldRef = 22;
        public const int TypeKeyRef = 23;
        public const int TypeFile = 24;
        public const int TypeRecordID = 25;
        public const int TypeBigInteger = 26;
        public const int TypeDuration = 27;
        public const int TypeBigText = 28;
        public const int TypeFilterPageBuilder = 29;
        public const int TypeTextEncoding = 30;
        public const int TypeTableConnectionType = 31;
        public const int TypeReportFormat = 32;
        public const int TypeCode = 33;
        public const int TypeText = 34;
        public const int TypeSecretText = 35;
        public const int TypeRecord = 36;
        public const int TypeTemporaryRecord = 37;
        public const int TypeCodeunit = 38;
        public const int TypeInterface = 39;
        public const int TypeControlAddIn = 40;
        public const int TypePage = 41;
        public const int TypeTestPage = 42;
        public const int TypeTestRequestPage = 43;
        public const int TypeTestPermissions = 44;
        public const int TypeNotification = 45;
        public const int TypeNotificationScope = 46;
        public const int TypeMedia = 47;
        public const int TypeMediaSet = 48;
        public const int TypeSessionSettings = 49;
        public const int TypeDataClassification = 50;
        public const int TypeVerbosity = 51;
        public const int TypeReport = 52;
        public const int TypeXmlPort = 53;
        public const int TypeQuery = 54;
        public const int TypeDotNet = 55;
        public const int TypeArray = 56;
        public const int TypeEnum = 57;
        public const int TypeTextConst = 58;
        public const int TypeDictionary = 59;
        public const int TypeList = 60;
        public const int TypeLabel = 61;
        public const int TypeXmlAttribute = 62;
        public const int TypeXmlAttributeCollection = 63;
        public const int TypeXmlCData = 64;
        public const int TypeXmlComment = 65;
        public const int TypeXmlDeclaration = 66;
        public const int TypeXmlDocument = 67;
        public const int TypeXmlDocumentType = 68;
        public const int TypeXmlElement = 69;
        public const int TypeXmlNamespaceManager = 70;
        public const int TypeXmlNameTable = 71;
        public const int TypeXmlNode = 72;
        public const int TypeXmlNodeList = 73;
        public const int TypeXmlProcessingInstruction = 74;
        public const int TypeXmlReadOptions = 75;
        public const int TypeXmlText = 76;
        public const int TypeXmlWriteOptions = 77;
        public const int TypeJsonArray = 78;
        public const int TypeJsonObject = 79;
        public const int TypeJsonToken = 80;
        public const int TypeJsonValue = 81;
        public const int TypeHttpHeaders = 82;
        public const int TypeHttpRequestMessage = 83;
        public const int TypeHttpResponseMessage = 84;
        public const int TypeHttpClient = 85;
        public const int TypeHttpContent = 86;
        public const int TypeModuleDependencyInfo = 87;
        public const int TypeModuleInfo = 88;
        public const int TypeTextBuilder = 89;
        public const int TypeVersion = 90;
        public const int TypeWebServiceActionContext = 91;
        public const int TypeWebServiceActionResultCode = 92;
        public const int TypeObjectType = 93;
        public const int TypeDefaultLayout = 94;
        public const int TypeSecurityFilter = 95;
        /// <summary>
        /// Tag 96 belongs to the TypeAny property, which builds a plain TypeDefinition with no
        /// subclass, so a value carrying this tag has no Item to read.
        /// </summary>
        public const int TypeAny = 96;
        /// <summary>
        /// Tag 97 is TypeGeneric, the case that stores only an Identifier and no positions array.
        /// </summary>
        public const int TypeGeneric = 97;
        public const int TypeDataScope = 98;
        public const int TypeErrorInfo = 99;
        public const int TypeErrorType = 100;
        public const int TypeExecutionContext = 101;
        public const int TypeFieldClass = 102;
        public const int TypeFieldType = 103;
        public const int TypePageBackgroundTaskErrorLevel = 104;
        public const int TypeTelemetryScope = 105;
        public const int TypeDataTransfer = 106;
        public const int TypeHttpRequestType = 107;
        /// <summary>
        /// The values jump here from 107 to 112, so the tag range has holes. Anything sized or
        /// indexed by tag must allow 108 to 111 to have no constant.
        /// </summary>
        public const int TypeIsolationLevel = 112;
        public const int TypePromptMode = 113;
        public const int TypeFileUpload = 114;
        public const int TypeCookie = 115;
        public const int TypePageStyle = 116;
        public const int TypeReportLayoutType = 117;
        public const int TypeTestAction = 118;
        public const int TypeTestField = 119;
        public const int TypeTestFilter = 120;
        public const int TypeTestPart = 121;
        /// <summary>
        /// 122 is the largest tag, but because of the holes it is not the number of cases.
        /// </summary>
        public const int TypeRequestPage = 122;
    }
    /// <summary>
    /// The only state on the base. Equals and GetHashCode both start from it, so two cases with
    /// equal fields but different tags never compare equal.
    /// </summary>
    internal readonly int _tag;
    public int Tag => _tag;
    /// <summary>
    /// Internal, so only this assembly creates values. Outside code goes through the static New*
    /// factories or the TypeAny property.
    /// </summary>
    internal TypeDefinition(int tag) { _tag = tag; }
    /// <summary>
    /// Checks three things in order: the other object is a TypeDefinition, its tag matches, and
    /// this object's FieldsEqual accepts it. The tag test is a cheap early exit before any field is
    /// compared. For the TypeAny instance the base FieldsEqual returns true, so the tag alone
    /// decides.
    /// </summary>
    public override bool Equals(object obj) => obj is TypeDefinition u && u._tag == _tag && FieldsEqual(u);
    /// <summary>
    /// Mixes the tag with the case's field hash. Equal values hash alike only as long as
    /// SyntaxEquality.H agrees with SyntaxEquality.Eq on every field type. HashCode.Combine is
    /// seeded per process, so these numbers change between runs and must not be stored.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    /// <summary>
    /// The default for a value with no fields: it returns true and leaves the decision to the tag
    /// check in Equals. Case classes override it together with FieldsHash, and overriding only one
    /// of the two would let Equals and GetHashCode disagree.
    /// </summary>
    internal virtual bool FieldsEqual(TypeDefinition o) => true;
    /// <summary>
    /// Returns 0 for a value with no fields, so the TypeAny instance hashes as HashCode.Combine(96,
    /// 0).
    /// </summary>
    internal virtual int FieldsHash() => 0;
    /// <summary>
    /// The factories return the base type, so callers hold a TypeDefinition and reach Item only
    /// after checking Tag or the runtime type.
    /// </summary>
    public static TypeDefinition NewTypeAction(ImmutableArray<Position> item) => new TypeAction(item);
    /// <summary>
    /// Tag 0. Its one field is the positions array, so two TypeAction values are equal exactly when
    /// SyntaxEquality.Eq accepts their positions. DebuggerTypeProxy makes the debugger display
    /// ActionDebugView in place of the raw fields.
    /// </summary>
    [Serializable] [DebuggerTypeProxy(typeof(ActionDebugView))] public class TypeAction : TypeDefinition
    {
        /// <summary>
        /// Stored as given, with no check. An empty array and a default ImmutableArray are both
        /// accepted, so code that reads Item should not assume any positions are present.
        /// </summary>
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeAction(ImmutableArray<Position> item) : base(0) { this.item = item; }
        /// <summary>
        /// Runs after Equals has already matched tags. The type pattern guards the access to
        /// x.item, so being handed a value of another case returns false rather than throwing.
        /// </summary>
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeAction x && SyntaxEquality.Eq(item, x.item);
        /// <summary>
        /// Hashes only the positions. The base GetHashCode adds the tag, so the tag is not added
        /// here.
        /// </summary>
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeBlob(ImmutableArray<Position> item) => new TypeBlob(item);
    /// <summary>
    /// Tag 1, with positions only, the same shape as TypeAction. A TypeBlob and a TypeAction
    /// holding identical positions still differ, because Equals rejects them on the tag before
    /// fields are compared.
    /// </summary>
    [Serializable] [DebuggerTypeProxy(typeof(BlobDebugView))] public class TypeBlob : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeBlob(ImmutableArray<Position> item) : base(1) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeBlob x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeDate(ImmutableArray<Position> item) => new TypeDate(item);
    /// <summary>
    /// Tag 2, with positions only. Its debugger view is DateDebugView.
    /// </summary>
    [Serializable] [DebuggerTypeProxy(typeof(DateDebugView))] public class TypeDate : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeDate(ImmutableArray<Position> item) : base(2) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeDate x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeTime(ImmutableArray<Position> item) => new TypeTime(item);
    /// <summary>
    /// Tag 3, with positions only. Its hash is HashCode.Combine(3, h), where h is a fresh HashCode
    /// fed SyntaxEquality.H of the positions.
    /// </summary>
    [Serializable] [DebuggerTypeProxy(typeof(TimeDebugView))] public class TypeTime : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeTime(ImmutableArray<Position> item) : base(3) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeTime x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Tests the tag, not the runtime type. It is true when Tag is 4, the value the TypeInteger
    /// constructor passes to the base, so it always agrees with a switch on Tags.TypeInteger.
    /// </summary>
    public bool IsTypeInteger => Tag == 4;
    public static TypeDefinition NewTypeInteger(ImmutableArray<Position> item) => new TypeInteger(item);
    /// <summary>
    /// Tag 4, with positions only. IsTypeInteger gives the same answer as a type test against this
    /// class, without the cast.
    /// </summary>
    [Serializable] [DebuggerTypeProxy(typeof(IntegerDebugView))] public class TypeInteger : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeInteger(ImmutableArray<Position> item) : base(4) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeInteger x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// True when Tag is 5, the value TypeBoolean passes to the base constructor.
    /// </summary>
    public bool IsTypeBoolean => Tag == 5;
    public static TypeDefinition NewTypeBoolean(ImmutableArray<Position> item) => new TypeBoolean(item);
    /// <summary>
    /// Tag 5, with positions only, shown in the debugger through BooleanDebugView.
    /// </summary>
    [Serializable] [DebuggerTypeProxy(typeof(BooleanDebugView))] public class TypeBoolean : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeBoolean(ImmutableArray<Position> item) : base(5) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeBoolean x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeDateTime(ImmutableArray<Position> item) => new TypeDateTime(item);
    /// <summary>
    /// Tag 6, with positions only. It stays distinct from TypeDate and TypeTime even when all three
    /// hold the same positions, because each has its own tag.
    /// </summary>
    [Serializable] [DebuggerTypeProxy(typeof(DateTimeDebugView))] public class TypeDateTime : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeDateTime(ImmutableArray<Position> item) : base(6) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeDateTime x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// True when Tag is 7, which matches the base(7) call in the TypeDecimal constructor.
    /// </summary>
    public bool IsTypeDecimal => Tag == 7;
    public static TypeDefinition NewTypeDecimal(ImmutableArray<Position> item) => new TypeDecimal(item);
    /// <summary>
    /// Tag 7, with positions only. Like the other one-field cases, its FieldsHash wraps the
    /// SyntaxEquality.H value in a new HashCode, so the result generally differs from that raw
    /// value.
    /// </summary>
    [Serializable] [DebuggerTypeProxy(typeof(DecimalDebugView))] public class TypeDecimal : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeDecimal(ImmutableArray<Position> item) : base(7) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeDecimal x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeByte(ImmutableArray<Position> item) => new TypeByte(item);
    /// <summary>
    /// Tag 8, with positions only. ByteDebugView is its debugger proxy.
    /// </summary>
    [Serializable] [DebuggerTypeProxy(typeof(ByteDebugView))] public class TypeByte : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeByte(ImmutableArray<Position> item) : base(8) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeByte x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeRecordRef(ImmutableArray<Position> item) => new TypeRecordRef(item);
    /// <summary>
    /// Tag 9. It stores only positions, whereas TypeRecord also carries an ObjectReference.
    /// </summary>
    [Serializable] [DebuggerTypeProxy(typeof(RecordRefDebugView))] public class TypeRecordRef : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeRecordRef(ImmutableArray<Position> item) : base(9) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeRecordRef x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeGUID(ImmutableArray<Position> item) => new TypeGUID(item);
    /// <summary>
    /// Tag 10, with positions only. From this case on, no case class in TypeDefinition has a
    /// DebuggerTypeProxy attribute, so the debugger shows their internal fields as they are.
    /// </summary>
    [Serializable] public class TypeGUID : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeGUID(ImmutableArray<Position> item) : base(10) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeGUID x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeDialog(ImmutableArray<Position> item) => new TypeDialog(item);
    /// <summary>
    /// Tag 11, with positions only. Construction, equality and hashing follow TypeAction, and the
    /// tag is the only difference.
    /// </summary>
    [Serializable] public class TypeDialog : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeDialog(ImmutableArray<Position> item) : base(11) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeDialog x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeExecutionMode(ImmutableArray<Position> item) => new TypeExecutionMode(item);
    /// <summary>
    /// Tag 12, with positions only.
    /// </summary>
    [Serializable] public class TypeExecutionMode : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeExecutionMode(ImmutableArray<Position> item) : base(12) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeExecutionMode x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeDateFormula(ImmutableArray<Position> item) => new TypeDateFormula(item);
    /// <summary>
    /// Tag 13. TypeId.DateFormula is 14 because TypeId has Char before it, so a tag cannot be cast
    /// straight to TypeId.
    /// </summary>
    [Serializable] public class TypeDateFormula : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeDateFormula(ImmutableArray<Position> item) : base(13) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeDateFormula x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Takes the identifier list and the positions in that order, storing both unchanged.
    /// </summary>
    public static TypeDefinition NewTypeOption(FSharpList<FSharpOption<Identifier>> item1, ImmutableArray<Position> item2) => new TypeOption(item1, item2);
    /// <summary>
    /// Tag 14, the first case with two fields. item1 is a list of F# options. At run time F# None
    /// is null, so an entry without an identifier appears as a null element, and code walking Item1
    /// must test each entry before reading Value.
    /// </summary>
    [Serializable] public class TypeOption : TypeDefinition
    {
        /// <summary>
        /// Both fields are readonly. The list is an immutable F# list, so a stored value keeps its
        /// contents for its whole life.
        /// </summary>
        internal readonly FSharpList<FSharpOption<Identifier>> item1; internal readonly ImmutableArray<Position> item2;
        public FSharpList<FSharpOption<Identifier>> Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal TypeOption(FSharpList<FSharpOption<Identifier>> item1, ImmutableArray<Position> item2) : base(14) { this.item1 = item1; this.item2 = item2; }
        /// <summary>
        /// &amp;&amp; stops at the first mismatch, so the positions are compared only when the
        /// identifier lists already agree. Swapping the two tests would change how much work is
        /// done but not the result.
        /// </summary>
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeOption x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        /// <summary>
        /// Adds the two field hashes in declaration order. Swapping the Add calls would change
        /// every hash value but not equality, because HashCode is order-sensitive.
        /// </summary>
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeTableFilter(ImmutableArray<Position> item) => new TypeTableFilter(item);
    /// <summary>
    /// Tag 15, with positions only.
    /// </summary>
    [Serializable] public class TypeTableFilter : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeTableFilter(ImmutableArray<Position> item) : base(15) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeTableFilter x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeTransactionModel(ImmutableArray<Position> item) => new TypeTransactionModel(item);
    /// <summary>
    /// Tag 16, with positions only.
    /// </summary>
    [Serializable] public class TypeTransactionModel : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeTransactionModel(ImmutableArray<Position> item) : base(16) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeTransactionModel x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeTransactionType(ImmutableArray<Position> item) => new TypeTransactionType(item);
    /// <summary>
    /// Tag 17. It holds the same kind of field as TypeTransactionModel but never compares equal to
    /// it, because the tags differ.
    /// </summary>
    [Serializable] public class TypeTransactionType : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeTransactionType(ImmutableArray<Position> item) : base(17) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeTransactionType x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeClientType(ImmutableArray<Position> item) => new TypeClientType(item);
    /// <summary>
    /// Tag 18, with positions only.
    /// </summary>
    [Serializable] public class TypeClientType : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeClientType(ImmutableArray<Position> item) : base(18) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeClientType x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeVariant(ImmutableArray<Position> item) => new TypeVariant(item);
    /// <summary>
    /// Tag 19, with positions only.
    /// </summary>
    [Serializable] public class TypeVariant : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeVariant(ImmutableArray<Position> item) : base(19) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeVariant x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeInStream(ImmutableArray<Position> item) => new TypeInStream(item);
    /// <summary>
    /// Tag 20. TypeOutStream, which follows, has the same single field and tag 21, so the tag is
    /// all that separates the two stream cases.
    /// </summary>
    [Serializable] public class TypeInStream : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeInStream(ImmutableArray<Position> item) : base(20) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeInStream x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeOutStream(ImmutableArray<Position> item) => new TypeOutStream(item);
    /// <summary>
    /// Tag 21, with positions only.
    /// </summary>
    [Serializable] public class TypeOutStream : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeOutStream(ImmutableArray<Position> item) : base(21) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeOutStream x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeFieldRef(ImmutableArray<Position> item) => new TypeFieldRef(item);
    /// <summary>
    /// Tag 22, with positions only.
    /// </summary>
    [Serializable] public class TypeFieldRef : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeFieldRef(ImmutableArray<Position> item) : base(22) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeFieldRef x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeKeyRef(ImmutableArray<Position> item) => new TypeKeyRef(item);
    /// <summary>
    /// Tag 23, with positions only.
    /// </summary>
    [Serializable] public class TypeKeyRef : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeKeyRef(ImmutableArray<Position> item) : base(23) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeKeyRef x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeFile(ImmutableArray<Position> item) => new TypeFile(item);
    /// <summary>
    /// Tag 24, with positions only.
    /// </summary>
    [Serializable] public class TypeFile : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeFile(ImmutableArray<Position> item) : base(24) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeFile x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeRecordID(ImmutableArray<Position> item) => new TypeRecordID(item);
    /// <summary>
    /// Tag 25. Like TypeRecordRef, it stores only positions and no object reference.
    /// </summary>
    [Serializable] public class TypeRecordID : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeRecordID(ImmutableArray<Position> item) : base(25) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeRecordID x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeBigInteger(ImmutableArray<Position> item) => new TypeBigInteger(item);
    /// <summary>
    /// Tag 26, with positions only.
    /// </summary>
    [Serializable] public class TypeBigInteger : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeBigInteger(ImmutableArray<Position> item) : base(26) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeBigInteger x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeDuration(ImmutableArray<Position> item) => new TypeDuration(item);
    /// <summary>
    /// Tag 27, with positions only.
    /// </summary>
    [Serializable] public class TypeDuration : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeDuration(ImmutableArray<Position> item) : base(27) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeDuration x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeBigText(ImmutableArray<Position> item) => new TypeBigText(item);
    /// <summary>
    /// Tag 28, with positions only. TypeText (34), by contrast, also carries an optional int.
    /// </summary>
    [Serializable] public class TypeBigText : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeBigText(ImmutableArray<Position> item) : base(28) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeBigText x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeFilterPageBuilder(ImmutableArray<Position> item) => new TypeFilterPageBuilder(item);
    /// <summary>
    /// Tag 29, with positions only.
    /// </summary>
    [Serializable] public class TypeFilterPageBuilder : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeFilterPageBuilder(ImmutableArray<Position> item) : base(29) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeFilterPageBuilder x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeTextEncoding(ImmutableArray<Position> item) => new TypeTextEncoding(item);
    /// <summary>
    /// Tag 30, with positions only.
    /// </summary>
    [Serializable] public class TypeTextEncoding : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeTextEncoding(ImmutableArray<Position> item) : base(30) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeTextEncoding x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeTableConnectionType(ImmutableArray<Position> item) => new TypeTableConnectionType(item);
    /// <summary>
    /// Tag 31, with positions only.
    /// </summary>
    [Serializable] public class TypeTableConnectionType : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeTableConnectionType(ImmutableArray<Position> item) : base(31) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeTableConnectionType x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeReportFormat(ImmutableArray<Position> item) => new TypeReportFormat(item);
    /// <summary>
    /// Tag 32, with positions only.
    /// </summary>
    [Serializable] public class TypeReportFormat : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeReportFormat(ImmutableArray<Position> item) : base(32) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeReportFormat x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// The int is stored as given. The factory accepts any value, zero and negatives included.
    /// </summary>
    public static TypeDefinition NewTypeCode(int item1, ImmutableArray<Position> item2) => new TypeCode(item1, item2);
    /// <summary>
    /// Tag 33. item1 is a plain int, not an option, so this case always carries a number. For
    /// example, a TypeCode built with 20 and one built with 30 differ at the first test in
    /// FieldsEqual.
    /// </summary>
    [Serializable] public class TypeCode : TypeDefinition
    {
        internal readonly int item1; internal readonly ImmutableArray<Position> item2;
        public int Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal TypeCode(int item1, ImmutableArray<Position> item2) : base(33) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeCode x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    public bool IsTypeText => Tag == 34;
    /// <summary>
    /// Pass FSharpOption&lt;int&gt;.None, which is null at run time, when there is no number, or
    /// FSharpOption&lt;int&gt;.Some(n) otherwise.
    /// </summary>
    public static TypeDefinition NewTypeText(FSharpOption<int> item1, ImmutableArray<Position> item2) => new TypeText(item1, item2);
    /// <summary>
    /// Tag 34. item1 is an F# option, and None is null at run time, so code reading Item1 must
    /// check for null or use IsSome before Value. SyntaxEquality.Eq and H receive that null for a
    /// None value.
    /// </summary>
    [Serializable] public class TypeText : TypeDefinition
    {
        /// <summary>
        /// item1 and item2 keep the order of the constructor arguments. FieldsEqual and FieldsHash
        /// use the same order.
        /// </summary>
        internal readonly FSharpOption<int> item1; internal readonly ImmutableArray<Position> item2;
        public FSharpOption<int> Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal TypeText(FSharpOption<int> item1, ImmutableArray<Position> item2) : base(34) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeText x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeSecretText(FSharpOption<int> item1, ImmutableArray<Position> item2) => new TypeSecretText(item1, item2);
    /// <summary>
    /// Tag 35, with the same fields as TypeText. A TypeText and a TypeSecretText with identical
    /// fields still compare unequal, because Equals fails on 34 against 35.
    /// </summary>
    [Serializable] public class TypeSecretText : TypeDefinition
    {
        internal readonly FSharpOption<int> item1; internal readonly ImmutableArray<Position> item2;
        public FSharpOption<int> Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal TypeSecretText(FSharpOption<int> item1, ImmutableArray<Position> item2) : base(35) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeSecretText x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeRecord(ObjectReference item1, ImmutableArray<Position> item2) => new TypeRecord(item1, item2);
    /// <summary>
    /// Tag 36. item1 is the ObjectReference, compared through SyntaxEquality.Eq before the
    /// positions are.
    /// </summary>
    [Serializable] public class TypeRecord : TypeDefinition
    {
        internal readonly ObjectReference item1; internal readonly ImmutableArray<Position> item2;
        public ObjectReference Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal TypeRecord(ObjectReference item1, ImmutableArray<Position> item2) : base(36) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeRecord x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    /// <summary>
    /// True when Tag is 37, so a TypeRecord (36) with the same fields answers false.
    /// </summary>
    public bool IsTypeTemporaryRecord => Tag == 37;
    public static TypeDefinition NewTypeTemporaryRecord(ObjectReference item1, ImmutableArray<Position> item2) => new TypeTemporaryRecord(item1, item2);
    /// <summary>
    /// Tag 37, with the same fields as TypeRecord. The two are unequal through their tags, even
    /// though TypeIdModule.typeName writes both Record and TemporaryRecord as "Record".
    /// </summary>
    [Serializable] public class TypeTemporaryRecord : TypeDefinition
    {
        internal readonly ObjectReference item1; internal readonly ImmutableArray<Position> item2;
        public ObjectReference Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal TypeTemporaryRecord(ObjectReference item1, ImmutableArray<Position> item2) : base(37) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeTemporaryRecord x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeCodeunit(ObjectReference item1, ImmutableArray<Position> item2) => new TypeCodeunit(item1, item2);
    /// <summary>
    /// Tag 38: an ObjectReference plus positions, the same pair TypeRecord holds.
    /// </summary>
    [Serializable] public class TypeCodeunit : TypeDefinition
    {
        internal readonly ObjectReference item1; internal readonly ImmutableArray<Position> item2;
        public ObjectReference Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal TypeCodeunit(ObjectReference item1, ImmutableArray<Position> item2) : base(38) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeCodeunit x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeInterface(ObjectReference item1, ImmutableArray<Position> item2) => new TypeInterface(item1, item2);
    /// <summary>
    /// Tag 39: an ObjectReference plus positions.
    /// </summary>
    [Serializable] public class TypeInterface : TypeDefinition
    {
        internal readonly ObjectReference item1; internal readonly ImmutableArray<Position> item2;
        public ObjectReference Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal TypeInterface(ObjectReference item1, ImmutableArray<Position> item2) : base(39) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeInterface x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeControlAddIn(ObjectReference item1, ImmutableArray<Position> item2) => new TypeControlAddIn(item1, item2);
    /// <summary>
    /// Tag 40: an ObjectReference plus positions.
    /// </summary>
    [Serializable] public class TypeControlAddIn : TypeDefinition
    {
        internal readonly ObjectReference item1; internal readonly ImmutableArray<Position> item2;
        public ObjectReference Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal TypeControlAddIn(ObjectReference item1, ImmutableArray<Position> item2) : base(40) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeControlAddIn x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypePage(ObjectReference item1, ImmutableArray<Position> item2) => new TypePage(item1, item2);
    /// <summary>
    /// Tag 41: an ObjectReference plus positions.
    /// </summary>
    [Serializable] public class TypePage : TypeDefinition
    {
        internal readonly ObjectReference item1; internal readonly ImmutableArray<Position> item2;
        public ObjectReference Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal TypePage(ObjectReference item1, ImmutableArray<Position> item2) : base(41) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypePage x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeTestPage(ObjectReference item1, ImmutableArray<Position> item2) => new TypeTestPage(item1, item2);
    /// <summary>
    /// Tag 42: an ObjectReference plus positions. Compare TypeTestPermissions, which holds
    /// positions only.
    /// </summary>
    [Serializable] public class TypeTestPage : TypeDefinition
    {
        internal readonly ObjectReference item1; internal readonly ImmutableArray<Position> item2;
        public ObjectReference Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal TypeTestPage(ObjectReference item1, ImmutableArray<Position> item2) : base(42) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeTestPage x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeTestRequestPage(ObjectReference item1, ImmutableArray<Position> item2) => new TypeTestRequestPage(item1, item2);
    /// <summary>
    /// Tag 43: an ObjectReference plus positions.
    /// </summary>
    [Serializable] public class TypeTestRequestPage : TypeDefinition
    {
        internal readonly ObjectReference item1; internal readonly ImmutableArray<Position> item2;
        public ObjectReference Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal TypeTestRequestPage(ObjectReference item1, ImmutableArray<Position> item2) : base(43) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeTestRequestPage x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeTestPermissions(ImmutableArray<Position> item) => new TypeTestPermissions(item);
    /// <summary>
    /// Tag 44. Despite its Test prefix it has no ObjectReference, just positions.
    /// </summary>
    [Serializable] public class TypeTestPermissions : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeTestPermissions(ImmutableArray<Position> item) : base(44) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeTestPermissions x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeNotification(ImmutableArray<Position> item) => new TypeNotification(item);
    /// <summary>
    /// Tag 45, with positions only.
    /// </summary>
    [Serializable] public class TypeNotification : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeNotification(ImmutableArray<Position> item) : base(45) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeNotification x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeNotificationScope(ImmutableArray<Position> item) => new TypeNotificationScope(item);
    /// <summary>
    /// Tag 46, with positions only.
    /// </summary>
    [Serializable] public class TypeNotificationScope : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeNotificationScope(ImmutableArray<Position> item) : base(46) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeNotificationScope x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeMedia(ImmutableArray<Position> item) => new TypeMedia(item);
    /// <summary>
    /// Tag 47, with positions only.
    /// </summary>
    [Serializable] public class TypeMedia : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeMedia(ImmutableArray<Position> item) : base(47) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeMedia x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeMediaSet(ImmutableArray<Position> item) => new TypeMediaSet(item);
    /// <summary>
    /// Tag 48. It is kept apart from TypeMedia (47) by tag alone.
    /// </summary>
    [Serializable] public class TypeMediaSet : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeMediaSet(ImmutableArray<Position> item) : base(48) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeMediaSet x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeSessionSettings(ImmutableArray<Position> item) => new TypeSessionSettings(item);
    /// <summary>
    /// Tag 49, with positions only.
    /// </summary>
    [Serializable] public class TypeSessionSettings : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeSessionSettings(ImmutableArray<Position> item) : base(49) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeSessionSettings x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeDataClassification(ImmutableArray<Position> item) => new TypeDataClassification(item);
    /// <summary>
    /// Tag 50, with positions only.
    /// </summary>
    [Serializable] public class TypeDataClassification : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeDataClassification(ImmutableArray<Position> item) : base(50) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeDataClassification x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeVerbosity(ImmutableArray<Position> item) => new TypeVerbosity(item);
    /// <summary>
    /// Tag 51, with positions only.
    /// </summary>
    [Serializable] public class TypeVerbosity : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeVerbosity(ImmutableArray<Position> item) : base(51) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeVerbosity x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeReport(ObjectReference item1, ImmutableArray<Position> item2) => new TypeReport(item1, item2);
    /// <summary>
    /// Tag 52: an ObjectReference plus positions.
    /// </summary>
    [Serializable] public class TypeReport : TypeDefinition
    {
        internal readonly ObjectReference item1; internal readonly ImmutableArray<Position> item2;
        public ObjectReference Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal TypeReport(ObjectReference item1, ImmutableArray<Position> item2) : base(52) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeReport x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeXmlPort(ObjectReference item1, ImmutableArray<Position> item2) => new TypeXmlPort(item1, item2);
    /// <summary>
    /// Tag 53: an ObjectReference plus positions. The TypeId member for this type is spelled
    /// XMLport.
    /// </summary>
    [Serializable] public class TypeXmlPort : TypeDefinition
    {
        internal readonly ObjectReference item1; internal readonly ImmutableArray<Position> item2;
        public ObjectReference Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal TypeXmlPort(ObjectReference item1, ImmutableArray<Position> item2) : base(53) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeXmlPort x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeQuery(ObjectReference item1, ImmutableArray<Position> item2) => new TypeQuery(item1, item2);
    /// <summary>
    /// Tag 54: an ObjectReference plus positions.
    /// </summary>
    [Serializable] public class TypeQuery : TypeDefinition
    {
        internal readonly ObjectReference item1; internal readonly ImmutableArray<Position> item2;
        public ObjectReference Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal TypeQuery(ObjectReference item1, ImmutableArray<Position> item2) : base(54) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeQuery x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Takes an Identifier rather than an ObjectReference, unlike the object-typed cases before it.
    /// </summary>
    public static TypeDefinition NewTypeDotNet(Identifier item1, ImmutableArray<Position> item2) => new TypeDotNet(item1, item2);
    /// <summary>
    /// Tag 55. item1 is an Identifier, compared through SyntaxEquality.Eq, and item2 holds the
    /// positions.
    /// </summary>
    [Serializable] public class TypeDotNet : TypeDefinition
    {
        internal readonly Identifier item1; internal readonly ImmutableArray<Position> item2;
        public Identifier Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal TypeDotNet(Identifier item1, ImmutableArray<Position> item2) : base(55) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeDotNet x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Takes an int list, the nested definition and the positions, in that order.
    /// </summary>
    public static TypeDefinition NewTypeArray(FSharpList<int> item1, TypeDefinition item2, ImmutableArray<Position> item3) => new TypeArray(item1, item2, item3);
    /// <summary>
    /// Tag 56, with three fields. item2 is itself a TypeDefinition, so a TypeArray can hold any
    /// case, another TypeArray included. FieldsEqual passes it to SyntaxEquality.Eq like any other
    /// field, after the int lists have matched.
    /// </summary>
    [Serializable] public class TypeArray : TypeDefinition
    {
        internal readonly FSharpList<int> item1; internal readonly TypeDefinition item2; internal readonly ImmutableArray<Position> item3;
        public FSharpList<int> Item1 => this.item1; public TypeDefinition Item2 => this.item2; public ImmutableArray<Position> Item3 => this.item3;
        internal TypeArray(FSharpList<int> item1, TypeDefinition item2, ImmutableArray<Position> item3) : base(56) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeArray x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3);
        /// <summary>
        /// Adds the three field hashes in declaration order, the same order FieldsEqual uses.
        /// </summary>
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeEnum(ObjectReference item1, ImmutableArray<Position> item2) => new TypeEnum(item1, item2);
    /// <summary>
    /// Tag 57: an ObjectReference plus positions.
    /// </summary>
    [Serializable] public class TypeEnum : TypeDefinition
    {
        internal readonly ObjectReference item1; internal readonly ImmutableArray<Position> item2;
        public ObjectReference Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal TypeEnum(ObjectReference item1, ImmutableArray<Position> item2) : base(57) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeEnum x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeTextConst(FSharpList<IdentifierEqualsString> item1, ImmutableArray<Position> item2) => new TypeTextConst(item1, item2);
    /// <summary>
    /// Tag 58. item1 is an F# list of IdentifierEqualsString, compared as a whole through
    /// SyntaxEquality.Eq.
    /// </summary>
    [Serializable] public class TypeTextConst : TypeDefinition
    {
        internal readonly FSharpList<IdentifierEqualsString> item1; internal readonly ImmutableArray<Position> item2;
        public FSharpList<IdentifierEqualsString> Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal TypeTextConst(FSharpList<IdentifierEqualsString> item1, ImmutableArray<Position> item2) : base(58) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeTextConst x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeDictionary(TypeDefinition item1, TypeDefinition item2, ImmutableArray<Position> item3) => new TypeDictionary(item1, item2, item3);
    /// <summary>
    /// Tag 59, with two nested definitions and positions. The fields are compared position by
    /// position, so swapping item1 and item2 gives a different value whenever SyntaxEquality.Eq can
    /// tell the two definitions apart.
    /// </summary>
    [Serializable] public class TypeDictionary : TypeDefinition
    {
        internal readonly TypeDefinition item1; internal readonly TypeDefinition item2; internal readonly ImmutableArray<Position> item3;
        public TypeDefinition Item1 => this.item1; public TypeDefinition Item2 => this.item2; public ImmutableArray<Position> Item3 => this.item3;
        internal TypeDictionary(TypeDefinition item1, TypeDefinition item2, ImmutableArray<Position> item3) : base(59) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeDictionary x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3);
        /// <summary>
        /// The order-sensitive hash matches the order-sensitive comparison, so the value built with
        /// item1 and item2 swapped will usually hash differently as well.
        /// </summary>
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeList(TypeDefinition item1, ImmutableArray<Position> item2) => new TypeList(item1, item2);
    /// <summary>
    /// Tag 60: one nested definition and positions.
    /// </summary>
    [Serializable] public class TypeList : TypeDefinition
    {
        internal readonly TypeDefinition item1; internal readonly ImmutableArray<Position> item2;
        public TypeDefinition Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal TypeList(TypeDefinition item1, ImmutableArray<Position> item2) : base(60) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeList x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeLabel(string item1, FSharpOption<LabelAttributes> item2, ImmutableArray<Position> item3) => new TypeLabel(item1, item2, item3);
    /// <summary>
    /// Tag 61, with three fields: a string, an optional LabelAttributes and positions. A missing
    /// LabelAttributes is null at run time, like any F# None.
    /// </summary>
    [Serializable] public class TypeLabel : TypeDefinition
    {
        internal readonly string item1; internal readonly FSharpOption<LabelAttributes> item2; internal readonly ImmutableArray<Position> item3;
        public string Item1 => this.item1; public FSharpOption<LabelAttributes> Item2 => this.item2; public ImmutableArray<Position> Item3 => this.item3;
        internal TypeLabel(string item1, FSharpOption<LabelAttributes> item2, ImmutableArray<Position> item3) : base(61) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeLabel x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeXmlAttribute(ImmutableArray<Position> item) => new TypeXmlAttribute(item);
    /// <summary>
    /// Tag 62. Tags 62 to 77 cover the Xml cases in the order they are declared, and each holds
    /// positions only.
    /// </summary>
    [Serializable] public class TypeXmlAttribute : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeXmlAttribute(ImmutableArray<Position> item) : base(62) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeXmlAttribute x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeXmlAttributeCollection(ImmutableArray<Position> item) => new TypeXmlAttributeCollection(item);
    /// <summary>
    /// Tag 63, with positions only.
    /// </summary>
    [Serializable] public class TypeXmlAttributeCollection : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeXmlAttributeCollection(ImmutableArray<Position> item) : base(63) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeXmlAttributeCollection x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeXmlCData(ImmutableArray<Position> item) => new TypeXmlCData(item);
    /// <summary>
    /// Tag 64, with positions only.
    /// </summary>
    [Serializable] public class TypeXmlCData : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeXmlCData(ImmutableArray<Position> item) : base(64) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeXmlCData x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeXmlComment(ImmutableArray<Position> item) => new TypeXmlComment(item);
    /// <summary>
    /// Tag 65, with positions only.
    /// </summary>
    [Serializable] public class TypeXmlComment : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeXmlComment(ImmutableArray<Position> item) : base(65) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeXmlComment x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeXmlDeclaration(ImmutableArray<Position> item) => new TypeXmlDeclaration(item);
    /// <summary>
    /// Tag 66, with positions only.
    /// </summary>
    [Serializable] public class TypeXmlDeclaration : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeXmlDeclaration(ImmutableArray<Position> item) : base(66) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeXmlDeclaration x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeXmlDocument(ImmutableArray<Position> item) => new TypeXmlDocument(item);
    /// <summary>
    /// Tag 67, with positions only.
    /// </summary>
    [Serializable] public class TypeXmlDocument : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeXmlDocument(ImmutableArray<Position> item) : base(67) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeXmlDocument x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeXmlDocumentType(ImmutableArray<Position> item) => new TypeXmlDocumentType(item);
    /// <summary>
    /// Tag 68, with positions only.
    /// </summary>
    [Serializable] public class TypeXmlDocumentType : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeXmlDocumentType(ImmutableArray<Position> item) : base(68) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeXmlDocumentType x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeXmlElement(ImmutableArray<Position> item) => new TypeXmlElement(item);
    /// <summary>
    /// Tag 69, with positions only.
    /// </summary>
    [Serializable] public class TypeXmlElement : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeXmlElement(ImmutableArray<Position> item) : base(69) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeXmlElement x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeXmlNamespaceManager(ImmutableArray<Position> item) => new TypeXmlNamespaceManager(item);
    /// <summary>
    /// Tag 70, with positions only.
    /// </summary>
    [Serializable] public class TypeXmlNamespaceManager : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeXmlNamespaceManager(ImmutableArray<Position> item) : base(70) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeXmlNamespaceManager x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeXmlNameTable(ImmutableArray<Position> item) => new TypeXmlNameTable(item);
    /// <summary>
    /// Tag 71, with positions only.
    /// </summary>
    [Serializable] public class TypeXmlNameTable : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeXmlNameTable(ImmutableArray<Position> item) : base(71) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeXmlNameTable x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeXmlNode(ImmutableArray<Position> item) => new TypeXmlNode(item);
    /// <summary>
    /// Tag 72, with positions only.
    /// </summary>
    [Serializable] public class TypeXmlNode : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeXmlNode(ImmutableArray<Position> item) : base(72) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeXmlNode x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeXmlNodeList(ImmutableArray<Position> item) => new TypeXmlNodeList(item);
    /// <summary>
    /// Tag 73, with positions only.
    /// </summary>
    [Serializable] public class TypeXmlNodeList : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeXmlNodeList(ImmutableArray<Position> item) : base(73) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeXmlNodeList x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeXmlProcessingInstruction(ImmutableArray<Position> item) => new TypeXmlProcessingInstruction(item);
    /// <summary>
    /// Tag 74, with positions only.
    /// </summary>
    [Serializable] public class TypeXmlProcessingInstruction : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeXmlProcessingInstruction(ImmutableArray<Position> item) : base(74) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeXmlProcessingInstruction x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeXmlReadOptions(ImmutableArray<Position> item) => new TypeXmlReadOptions(item);
    /// <summary>
    /// Tag 75, with positions only.
    /// </summary>
    [Serializable] public class TypeXmlReadOptions : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeXmlReadOptions(ImmutableArray<Position> item) : base(75) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeXmlReadOptions x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeXmlText(ImmutableArray<Position> item) => new TypeXmlText(item);
    /// <summary>
    /// Tag 76, with positions only.
    /// </summary>
    [Serializable] public class TypeXmlText : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeXmlText(ImmutableArray<Position> item) : base(76) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeXmlText x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeXmlWriteOptions(ImmutableArray<Position> item) => new TypeXmlWriteOptions(item);
    /// <summary>
    /// Tag 77, the last of the Xml cases.
    /// </summary>
    [Serializable] public class TypeXmlWriteOptions : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeXmlWriteOptions(ImmutableArray<Position> item) : base(77) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeXmlWriteOptions x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeJsonArray(ImmutableArray<Position> item) => new TypeJsonArray(item);
    /// <summary>
    /// Tag 78, the first of the four Json cases (78 to 81), each with positions only.
    /// </summary>
    [Serializable] public class TypeJsonArray : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeJsonArray(ImmutableArray<Position> item) : base(78) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeJsonArray x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// True when Tag is 79. TypeId.JsonObject is 81, so this check cannot be swapped for a TypeId
    /// comparison.
    /// </summary>
    public bool IsTypeJsonObject => Tag == 79;
    public static TypeDefinition NewTypeJsonObject(ImmutableArray<Position> item) => new TypeJsonObject(item);
    /// <summary>
    /// Tag 79, with positions only.
    /// </summary>
    [Serializable] public class TypeJsonObject : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeJsonObject(ImmutableArray<Position> item) : base(79) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeJsonObject x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeJsonToken(ImmutableArray<Position> item) => new TypeJsonToken(item);
    /// <summary>
    /// Tag 80, with positions only.
    /// </summary>
    [Serializable] public class TypeJsonToken : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeJsonToken(ImmutableArray<Position> item) : base(80) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeJsonToken x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// True when Tag is 81, the base(81) value of TypeJsonValue.
    /// </summary>
    public bool IsTypeJsonValue => Tag == 81;
    public static TypeDefinition NewTypeJsonValue(ImmutableArray<Position> item) => new TypeJsonValue(item);
    /// <summary>
    /// Tag 81, with positions only.
    /// </summary>
    [Serializable] public class TypeJsonValue : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeJsonValue(ImmutableArray<Position> item) : base(81) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeJsonValue x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeHttpHeaders(ImmutableArray<Position> item) => new TypeHttpHeaders(item);
    /// <summary>
    /// Tag 82. Tags 82 to 86 are the Http cases, each holding positions only.
    /// </summary>
    [Serializable] public class TypeHttpHeaders : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeHttpHeaders(ImmutableArray<Position> item) : base(82) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeHttpHeaders x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeHttpRequestMessage(ImmutableArray<Position> item) => new TypeHttpRequestMessage(item);
    /// <summary>
    /// Tag 83, with positions only.
    /// </summary>
    [Serializable] public class TypeHttpRequestMessage : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeHttpRequestMessage(ImmutableArray<Position> item) : base(83) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeHttpRequestMessage x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeHttpResponseMessage(ImmutableArray<Position> item) => new TypeHttpResponseMessage(item);
    /// <summary>
    /// Tag 84, with positions only.
    /// </summary>
    [Serializable] public class TypeHttpResponseMessage : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeHttpResponseMessage(ImmutableArray<Position> item) : base(84) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeHttpResponseMessage x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeHttpClient(ImmutableArray<Position> item) => new TypeHttpClient(item);
    /// <summary>
    /// Tag 85, with positions only.
    /// </summary>
    [Serializable] public class TypeHttpClient : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeHttpClient(ImmutableArray<Position> item) : base(85) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeHttpClient x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeHttpContent(ImmutableArray<Position> item) => new TypeHttpContent(item);
    /// <summary>
    /// Tag 86, with positions only.
    /// </summary>
    [Serializable] public class TypeHttpContent : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeHttpContent(ImmutableArray<Position> item) : base(86) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeHttpContent x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeModuleDependencyInfo(ImmutableArray<Position> item) => new TypeModuleDependencyInfo(item);
    /// <summary>
    /// Tag 87, with positions only.
    /// </summary>
    [Serializable] public class TypeModuleDependencyInfo : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeModuleDependencyInfo(ImmutableArray<Position> item) : base(87) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeModuleDependencyInfo x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeModuleInfo(ImmutableArray<Position> item) => new TypeModuleInfo(item);
    /// <summary>
    /// Tag 88, with positions only.
    /// </summary>
    [Serializable] public class TypeModuleInfo : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeModuleInfo(ImmutableArray<Position> item) : base(88) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeModuleInfo x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeTextBuilder(ImmutableArray<Position> item) => new TypeTextBuilder(item);
    /// <summary>
    /// Tag 89, with positions only.
    /// </summary>
    [Serializable] public class TypeTextBuilder : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeTextBuilder(ImmutableArray<Position> item) : base(89) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeTextBuilder x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeVersion(ImmutableArray<Position> item) => new TypeVersion(item);
    /// <summary>
    /// Tag 90, with positions only.
    /// </summary>
    [Serializable] public class TypeVersion : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeVersion(ImmutableArray<Position> item) : base(90) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeVersion x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeWebServiceActionContext(ImmutableArray<Position> item) => new TypeWebServiceActionContext(item);
    /// <summary>
    /// Tag 91, with positions only.
    /// </summary>
    [Serializable] public class TypeWebServiceActionContext : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeWebServiceActionContext(ImmutableArray<Position> item) : base(91) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeWebServiceActionContext x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeWebServiceActionResultCode(ImmutableArray<Position> item) => new TypeWebServiceActionResultCode(item);
    /// <summary>
    /// Tag 92, with positions only.
    /// </summary>
    [Serializable] public class TypeWebServiceActionResultCode : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeWebServiceActionResultCode(ImmutableArray<Position> item) : base(92) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeWebServiceActionResultCode x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeObjectType(ImmutableArray<Position> item) => new TypeObjectType(item);
    /// <summary>
    /// Tag 93, with positions only.
    /// </summary>
    [Serializable] public class TypeObjectType : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeObjectType(ImmutableArray<Position> item) : base(93) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeObjectType x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeDefaultLayout(ImmutableArray<Position> item) => new TypeDefaultLayout(item);
    /// <summary>
    /// Tag 94, with positions only.
    /// </summary>
    [Serializable] public class TypeDefaultLayout : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeDefaultLayout(ImmutableArray<Position> item) : base(94) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeDefaultLayout x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeSecurityFilter(ImmutableArray<Position> item) => new TypeSecurityFilter(item);
    /// <summary>
    /// Tag 95, the last case before TypeAny.
    /// </summary>
    [Serializable] public class TypeSecurityFilter : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeSecurityFilter(ImmutableArray<Position> item) : base(95) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeSecurityFilter x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// A static property with an initializer: one instance is built when the type is initialized,
    /// and every read returns that same object. It uses the base constructor, so it takes the base
    /// FieldsEqual (true) and FieldsHash (0). It therefore equals any TypeDefinition with tag 96,
    /// and its hash is HashCode.Combine(96, 0). The property holds the name a case class would
    /// have, so this case is found by Tag == 96, not by a type test.
    /// </summary>
    public static TypeDefinition TypeAny { get; } = new TypeDefinition(96);
    /// <summary>
    /// True when Tag is 97, the tag of TypeGeneric.
    /// </summary>
    public bool IsTypeGeneric => Tag == 97;
    /// <summary>
    /// Takes only an Identifier. This is the one factory shown that takes no positions argument.
    /// </summary>
    public static TypeDefinition NewTypeGeneric(Identifier item) => new TypeGeneric(item);
    /// <summary>
    /// Tag 97. With no positions array, two TypeGeneric values are equal when SyntaxEquality.Eq
    /// accepts their Identifiers.
    /// </summary>
    [Serializable] public class TypeGeneric : TypeDefinition
    {
        internal readonly Identifier item;
        public Identifier Item => this.item;
        internal TypeGeneric(Identifier item) : base(97) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeGeneric x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeDataScope(ImmutableArray<Position> item) => new TypeDataScope(item);
    /// <summary>
    /// Tag 98, with positions only.
    /// </summary>
    [Serializable] public class TypeDataScope : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeDataScope(ImmutableArray<Position> item) : base(98) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeDataScope x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeErrorInfo(ImmutableArray<Position> item) => new TypeErrorInfo(item);
    /// <summary>
    /// Tag 99, with positions only.
    /// </summary>
    [Serializable] public class TypeErrorInfo : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeErrorInfo(ImmutableArray<Position> item) : base(99) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeErrorInfo x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeErrorType(ImmutableArray<Position> item) => new TypeErrorType(item);
    /// <summary>
    /// Tag 100, with positions only.
    /// </summary>
    [Serializable] public class TypeErrorType : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeErrorType(ImmutableArray<Position> item) : base(100) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeErrorType x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeExecutionContext(ImmutableArray<Position> item) => new TypeExecutionContext(item);
    /// <summary>
    /// Tag 101, with positions only.
    /// </summary>
    [Serializable] public class TypeExecutionContext : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeExecutionContext(ImmutableArray<Position> item) : base(101) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeExecutionContext x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeFieldClass(ImmutableArray<Position> item) => new TypeFieldClass(item);
    /// <summary>
    /// Tag 102, with positions only.
    /// </summary>
    [Serializable] public class TypeFieldClass : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeFieldClass(ImmutableArray<Position> item) : base(102) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeFieldClass x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeFieldType(ImmutableArray<Position> item) => new TypeFieldType(item);
    /// <summary>
    /// Tag 103, with positions only.
    /// </summary>
    [Serializable] public class TypeFieldType : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeFieldType(ImmutableArray<Position> item) : base(103) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeFieldType x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypePageBackgroundTaskErrorLevel(ImmutableArray<Position> item) => new TypePageBackgroundTaskErrorLevel(item);
    /// <summary>
    /// Tag 104, with positions only.
    /// </summary>
    [Serializable] public class TypePageBackgroundTaskErrorLevel : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypePageBackgroundTaskErrorLevel(ImmutableArray<Position> item) : base(104) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypePageBackgroundTaskErrorLevel x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeTelemetryScope(ImmutableArray<Position> item) => new TypeTelemetryScope(item);
    /// <summary>
    /// Tag 105, with positions only.
    /// </summary>
    [Serializable] public class TypeTelemetryScope : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeTelemetryScope(ImmutableArray<Position> item) : base(105) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeTelemetryScope x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeDataTransfer(ImmutableArray<Position> item) => new TypeDataTransfer(item);
    /// <summary>
    /// Tag 106, with positions only.
    /// </summary>
    [Serializable] public class TypeDataTransfer : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeDataTransfer(ImmutableArray<Position> item) : base(106) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeDataTransfer x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static TypeDefinition NewTypeHttpRequestType(ImmutableArray<Position> item) => new TypeHttpRequestType(item);
    /// <summary>
    /// Tag 107, the highest tag before the jump to 112 in Tags.
    /// </summary>
    [Serializable] public class TypeHttpRequestType : TypeDefinition
    {
        internal readonly ImmutableArray<Position> item;
        public ImmutableArray<Position> Item => this.item;
        internal TypeHttpRequestType(ImmutableArray<Position> item) : base(107) { this.item = item; }
        internal override bool FieldsEqual(TypeDefinition o) => o is TypeHttpRequestType x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// These factories have the same form as those above: positions in, the case returned as the
    /// base TypeDefinition.
    /// </summary>
    public static TypeDefinition NewTypeIsolationLevel(ImmutableArray<Position> item) => new TypeIsolationLevel(item);
    public static TypeDefinition NewTypePromptMode(ImmutableArray<Position> item) => new TypePromptMode(item);
    public static TypeDefinition NewTypeFileUpload(ImmutableArray<Position> item) => new TypeFileUpload(item);
    public static TypeDefinition NewTypeCookie(ImmutableArray<Position> item) => new TypeCookie(item);
    public static TypeDefinition NewTypePageStyle(ImmutableArray<Position> item) => new TypePageStyle(item);
    public static TypeDefinition NewTypeReportLayoutType(ImmutableArray<Position> item) => new TypeReportLayoutType(item);
    public static TypeDefinition NewTypeTestAction(ImmutableArray<Position> item) => new TypeTestAction(item);
    public static TypeDefinition NewTypeTestField(ImmutableArray<Position> item) => new TypeTestField(item);
    public static TypeDefinition NewTypeTestFilter(ImmutableArray<Position> item) => new TypeTestFilter(item);
    public static TypeDefinition NewTypeTestPart(ImmutableArray<Position> item) => new TypeTestPart(item);
    /// <summary>
    /// True when Tag is 122, the value of Tags.TypeRequestPage and the largest tag.
    /// </summary>
    public bool IsTypeRequestPage => Tag == 122;
    public static TypeDefinition NewTypeRequestPage(ImmutableArray<Position> item) => new TypeRequestPage(item);
    /// <summary>
    /// A debugger view that keeps the case object and exposes only its positions, read straight
    /// from the internal field. The four views that follow have the same form for their own cases.
    /// </summary>
    [SpecialName] internal class TypeIsolationLevelDebugView { internal TypeIsolationLevel _obj; public TypeIsolationLevelDebugView(TypeIsolationLevel obj) { _obj = obj; } public ImmutableArray<Position> Item => _obj.item; }
    [SpecialName] internal class TypePromptModeDebugView { internal TypePromptMode _obj; public TypePromptModeDebugView(TypePromptMode obj) { _obj = obj; } public ImmutableArray<Position> Item => _obj.item; }
    [SpecialName] internal class TypeFileUploadDebugView { internal TypeFileUpload _obj; public TypeFileUploadDebugView(TypeFileUpload obj) { _obj = obj; } public ImmutableArray<Position> Item => _obj.item; }
    [SpecialName] internal class TypeCookieDebugView { internal TypeCookie _obj; public TypeCookieDebugView(TypeCookie obj) { _obj = obj; } public ImmutableArray<Position> Item => _obj.item; }
    [SpecialName] internal class TypePageStyleDebugView { internal TypePageStyle _obj; public TypePageStyleDebugView(TypePageStyle obj) { _obj = obj; } public ImmutableArray<Position> Item => _obj.item; }
    internal partial class TypeReportLayoutTypeCase { internal TypeReportLayoutType _obj; public TypeReportLayoutTypeCase(TypeReportLayoutType obj) { _obj = obj; } }
    /// <summary>
    /// Returns the runtime class name. A TypeText value shows as "TypeText", while the TypeAny
    /// instance, built from the base class, shows as "TypeDefinition".
    /// </summary>
    internal string DebuggerDisplay => GetType().Name;
}

// The built-in AL data types, by name.
public enum TypeId
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order, so Action is 0. These values are
    /// not the TypeDefinition tags: both give Integer 4, but Text is 35 here and 34 in Tags.
    /// Converting between the two therefore needs a name-by-name mapping, not a cast.
    /// </summary>
    Action,
    Blob,
    Date,
    Time,
    Integer,
    Boolean,
    DateTime,
    Decimal,
    Byte,
    RecordRef,
    GUID,
    Dialog,
    ExecutionMode,
    /// <summary>
    /// Char has no constant in TypeDefinition.Tags. From here on, every TypeId member is at least
    /// one higher than the tag of the case with the same name.
    /// </summary>
    Char,
    DateFormula,
    Option,
    TableFilter,
    TransactionModel,
    TransactionType,
    ClientType,
    Variant,
    InStream,
    OutStream,
    FieldRef,
    KeyRef,
    File,
    RecordID,
    BigInteger,
    Duration,
    BigText,
    FilterPageBuilder,
    TextEncoding,
    TableConnectionType,
    ReportFormat,
    Code,
    Text,
    SecretText,
    /// <summary>
    /// typeName gives this and TemporaryRecord the same text, "Record", so keep the enum value
    /// wherever the two must stay apart.
    /// </summary>
    Record,
    /// <summary>
    /// Value 38. It is printed as "Record" by typeName.
    /// </summary>
    TemporaryRecord,
    Codeunit,
    Interface,
    ControlAddIn,
    Page,
    TestPage,
    TestRequestPage,
    TestPermissions,
    Notification,
    NotificationScope,
    Media,
    MediaSet,
    SessionSettings,
    DataClassification,
    Verbosity,
    Report,
    /// <summary>
    /// Spelled XMLport, and typeName turns it into "XmlPort". Every other member prints exactly as
    /// declared.
    /// </summary>
    XMLport,
    Query,
    DotNet,
    Array,
    Enum,
    TextConst,
    /// <summary>
    /// It has no same-named constant in TypeDefinition.Tags, and the offset against the tags grows
    /// to two after it. For example, Dictionary is 61 here but 59 in Tags.
    /// </summary>
    SimpleUnspecified,
    Dictionary,
    List,
    Label,
    XmlAttribute,
    XmlAttributeCollection,
    XmlCData,
    XmlComment,
    XmlDeclaration,
    XmlDocument,
    XmlDocumentType,
    XmlElement,
    XmlNamespaceManager,
    XmlNameTable,
    XmlNode,
    XmlNodeList,
    XmlProcessingInstruction,
    XmlReadOptions,
    XmlText,
    XmlWriteOptions,
    JsonArray,
    JsonObject,
    JsonToken,
    JsonValue,
    HttpHeaders,
    HttpRequestMessage,
    HttpResponseMessage,
    HttpClient,
    HttpContent,
    ModuleDependencyInfo,
    ModuleInfo,
    TextBuilder,
    Version,
    WebServiceActionContext,
    WebServiceActionResultCode,
    ObjectType,
    DefaultLayout,
    SecurityFilter,
    /// <summary>
    /// Value 98, against 96 for Tags.TypeAny.
    /// </summary>
    Any,
    Generic,
    DataScope,
    ErrorInfo,
    ErrorType,
    ErrorBehavior,
    PermissionObjectType,
    ExecutionContext,
    FieldClass,
    FieldType,
    PageBackgroundTaskErrorLevel,
    AuditCategory,
    CommitBehavior,
    CompanyProperty,
    ProductName,
    NumberSequence,
    NavApp,
    IsolatedStorage,
    Debugger,
    Database,
    /// <summary>
    /// A named member with value 118. default(TypeId) is Action (0), not None, so an unset TypeId
    /// field reads as Action.
    /// </summary>
    None,
    SecurityOperationResult,
    Session,
    SessionInformation,
    System,
    TaskScheduler,
    TelemetryScope,
    TestFilterField,
    ReportLayoutType,
    InherentPermissionsScope,
    DataTransfer,
    IsolationLevel,
    PromptMode,
    FileUpload,
    Cookie,
    PageStyle,
    HttpRequestType,
    TestHttpRequestMessage,
    TestHttpResponseMessage,
    TestAction,
    TestField,
    TestFilter,
    TestPart,
    /// <summary>
    /// The last member, at value 141. Tags.TypeRequestPage is 122.
    /// </summary>
    RequestPage,
}

// Names of built-in types as AL writes them.
public static class TypeIdModule
{
    /// <summary>
    /// Two members get special text, and every other value falls through to Enum.ToString, which
    /// returns the member name; for example, TypeId.JsonObject gives "JsonObject". A value cast
    /// from an int with no member, such as (TypeId)500, has no name, so it prints as "500".
    /// </summary>
    public static string typeName(TypeId typeId) => typeId switch { TypeId.TemporaryRecord => "Record", TypeId.XMLport => "XmlPort", _ => typeId.ToString() };
}
