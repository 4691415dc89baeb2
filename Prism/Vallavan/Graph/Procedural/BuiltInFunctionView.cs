/*
 * Wraps one NodeView as an immutable value so a graph node can be passed around as a built-in
 * function, while its id and label still come from the shared ProceduralModel. Equality, hashing
 * and text formatting all forward to the wrapped view, so two wrappers are equal exactly when
 * their views are equal.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Vallavan.Graph.Procedural
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [StructAttribute]
    public readonly struct BuiltInFunctionView : IEquatable<BuiltInFunctionView>, IStructuralEquatable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly NodeView nodeView;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public NodeView View
        {
            [DebuggerNonUserCode]
            get
            {
                return nodeView;
            }
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BuiltInFunctionView))]
        public BuiltInFunctionView(NodeView view)
        {
            nodeView = view;
        }

        public override string ToString()
        {
            // %+A is F# structured formatting. It prints the View field and, through it, the
            // NodeView and its model.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<BuiltInFunctionView, string>>(new PrintfFormat<FSharpFunc<BuiltInFunctionView, string>, Unit, string, string, BuiltInFunctionView>("%+A")).Invoke(this);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            NodeView obj = nodeView;
            // num starts at 0, so both shift terms are 0 and the result is -1640531527 plus the
            // view's hash. For example, a view hash of 1640531530 gives 3. The addition wraps on
            // overflow in the default unchecked context.
            num = -1640531527 + (obj.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            return num;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(BuiltInFunctionView obj, IEqualityComparer comp)
        {
            NodeView obj2 = nodeView;
            NodeView obj3 = obj.nodeView;
            return obj2.Equals(obj3, comp);
        }

        public bool Equals(object? obj, IEqualityComparer comp)
        {
            if (obj is BuiltInFunctionView view)
            {
                return Equals(view, comp);
            }

            return false;
        }

        public int Id
        {
            get
            {
                return nodeView.nodeId;
            }
        }

        public ProceduralNodeLabel Label
        {
            get
            {
                // The ref readonly local reads the model and id straight from the field without
                // copying the NodeView. The id must be a valid index into the model's label array.
                ref readonly NodeView reference = ref nodeView;
                return reference.modelRef.labelArray[reference.nodeId];
            }
        }

        public bool Equals(BuiltInFunctionView obj)
        {
            NodeView obj2 = nodeView;
            // This uses NodeView's typed equality, which compares the models before the ids.
            return obj2.Equals(obj.nodeView);
        }

        public override bool Equals(object? obj)
        {
            if (obj is BuiltInFunctionView view)
            {
                NodeView obj3 = nodeView;
                return obj3.Equals(view.nodeView);
            }

            return false;
        }
    }
}
