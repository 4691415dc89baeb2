/*
 * Converts between table manipulation kinds and the table and table-extension trigger unions, and
 * exposes two fixed lists of manipulation kinds. The lists are stored in an internal registry, and
 * the public properties return those stored lists on every read. Conversions from triggers never
 * throw. Conversions to triggers throw for a manipulation they do not handle, such as Remove.
 */
using System;
using Microsoft.FSharp.Collections;
using Vallavan.Graph;
using TableTrigger = Vallavan.Semantics.SemanticAnalysis.TableTrigger;
using TableExtensionTrigger = Vallavan.Semantics.SemanticAnalysis.TableExtensionTrigger;

namespace Vallavan.Graph
{
    public static class TableManipulationModule
    {
        /// <summary>
        /// Holds five kinds, including Remove. toTableTrigger and toTableExtensionTrigger reject
        /// Remove, so mapping every element of this list through them throws.
        /// </summary>
        public static FSharpList<TableManipulation> all
        {
            get { return DispatchSupport.TableManipulationRegistry.AllManipulations; }
        }

        /// <summary>
        /// Holds Delete, Insert and Modify only; Rename and Remove are left out.
        /// </summary>
        public static FSharpList<TableManipulation> createUpdateDelete
        {
            get { return DispatchSupport.TableManipulationRegistry.CreateUpdateDeleteManipulations; }
        }

        /// <summary>
        /// The reverse of ofTableTrigger for the four kinds it handles:
        /// ofTableTrigger(toTableTrigger(Modify)) gives Modify again.
        /// </summary>
        public static TableTrigger toTableTrigger(TableManipulation manipulation)
        {
            switch (manipulation)
            {
                case TableManipulation.Insert: return TableTrigger.OnInsert;
                case TableManipulation.Modify: return TableTrigger.OnModify;
                case TableManipulation.Delete: return TableTrigger.OnDelete;
                case TableManipulation.Rename: return TableTrigger.OnRename;
                default: throw new Exception($"Unexpected discriminator: {manipulation}");
            }
        }

        public static TableManipulation ofTableTrigger(TableTrigger trigger)
        {
            switch (trigger.Tag)
            {
                case TableTrigger.Tags.OnInsert: return TableManipulation.Insert;
                case TableTrigger.Tags.OnModify: return TableManipulation.Modify;
                case TableTrigger.Tags.OnDelete: return TableManipulation.Delete;
                case TableTrigger.Tags.OnRename: return TableManipulation.Rename;
                // Any other trigger tag falls back to Insert instead of failing, so the result
                // cannot tell an unhandled trigger from OnInsert.
                default: return TableManipulation.Insert;
            }
        }

        /// <summary>
        /// Before and after variants collapse to one manipulation, so the timing is lost;
        /// toTableExtensionTrigger needs it passed back in.
        /// </summary>
        public static TableManipulation ofTableExtensionTrigger(TableExtensionTrigger trigger)
        {
            switch (trigger.Tag)
            {
                case TableExtensionTrigger.Tags.OnBeforeInsert: return TableManipulation.Insert;
                case TableExtensionTrigger.Tags.OnAfterInsert: return TableManipulation.Insert;
                case TableExtensionTrigger.Tags.OnBeforeModify: return TableManipulation.Modify;
                case TableExtensionTrigger.Tags.OnAfterModify: return TableManipulation.Modify;
                case TableExtensionTrigger.Tags.OnBeforeDelete: return TableManipulation.Delete;
                case TableExtensionTrigger.Tags.OnAfterDelete: return TableManipulation.Delete;
                case TableExtensionTrigger.Tags.OnBeforeRename: return TableManipulation.Rename;
                case TableExtensionTrigger.Tags.OnAfterRename: return TableManipulation.Rename;
                default: return TableManipulation.Insert;
            }
        }

        /// <summary>
        /// Picks the Before variant when timing.IsBefore is true and the After variant otherwise.
        /// Example: Delete with a timing that is not before gives OnAfterDelete, and
        /// ofTableExtensionTrigger maps that back to Delete.
        /// </summary>
        public static TableExtensionTrigger toTableExtensionTrigger(TableManipulation manipulation, TableTriggerTiming timing)
        {
            switch (manipulation)
            {
                case TableManipulation.Insert:
                    return timing.IsBefore ? TableExtensionTrigger.OnBeforeInsert : TableExtensionTrigger.OnAfterInsert;
                case TableManipulation.Modify:
                    return timing.IsBefore ? TableExtensionTrigger.OnBeforeModify : TableExtensionTrigger.OnAfterModify;
                case TableManipulation.Delete:
                    return timing.IsBefore ? TableExtensionTrigger.OnBeforeDelete : TableExtensionTrigger.OnAfterDelete;
                case TableManipulation.Rename:
                    return timing.IsBefore ? TableExtensionTrigger.OnBeforeRename : TableExtensionTrigger.OnAfterRename;
                default:
                    throw new Exception($"Unexpected discriminator: {manipulation}");
            }
        }
    }
}

namespace DispatchSupport
{
    /// <summary>
    /// Backing storage for the list properties, built once when the type is initialized. F# lists
    /// are immutable, so callers that share these instances cannot change their contents.
    /// </summary>
    internal static class TableManipulationRegistry
    {
        internal static readonly FSharpList<TableManipulation> AllManipulations =
            ListModule.OfArray(new[] { TableManipulation.Delete, TableManipulation.Insert, TableManipulation.Modify, TableManipulation.Rename, TableManipulation.Remove });

        internal static readonly FSharpList<TableManipulation> CreateUpdateDeleteManipulations =
            ListModule.OfArray(new[] { TableManipulation.Delete, TableManipulation.Insert, TableManipulation.Modify });
    }
}
