/*
 * Writes a verbose-level, nested dump of a workspace discovery agent to a Serilog logger.
 * LogAgentState hands an AgentWriter to logAt. AgentWriter writes the agent's descriptor and then,
 * through DiscoveriesWriter, the agent's discoveries and its module map, split into two sections
 * by resolution tag. Each section and each entry's details is an FSharpFunc<Unit, Unit> closure
 * that captures the same ILogCommitter and is passed to ILogWriterExtensions.Indented, so the
 * nesting of the closures follows the nesting of the output. Every list walk steps through F# list
 * cells directly and stops at the empty cell.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Serilog;
using Serilog.Events;
using Vallavan.Basis;

namespace Vallavan.Workspace
{
    [AutoOpen]
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class IWorkspaceDiscoveryAgentExtensions
    {
        /// <summary>
        /// The level is fixed at Verbose. All content comes from the AgentWriter closure, which
        /// receives its ILogCommitter from logAt.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static void LogAgentState(IWorkspaceDiscoveryAgent @this, ILogger logger)
        {
            ILoggerExtensions.logAt(logger, LogEventLevel.Verbose, new AgentWriter(@this));
        }

        [Serializable]
        internal sealed partial class DiscoveryLogAction : FSharpFunc<Unit, Unit>
        {
            public IWorkspaceDiscoveryAgent @this;

            public ILogCommitter writer;

            /// <summary>
            /// Writes one descriptor line per discovery, in list order. An empty Discoveries list
            /// writes nothing.
            /// </summary>
            public override Unit Invoke(Unit unitVar0)
            {
                FSharpList<WorkspaceDiscovery> remaining = this.@this.Discoveries;
                // In an F# list only the empty cell has a null tail, so the loop visits each
                // element once and ends at the empty cell.
                FSharpList<WorkspaceDiscovery> tail = remaining.TailOrNull;
                while (tail != null)
                {
                    WorkspaceDiscovery discovery = remaining.HeadOrDefault;
                    writer.Var("discovery", discovery.Descriptor);
                    writer.Newline();
                    remaining = tail;
                    tail = remaining.TailOrNull;
                }

                // F# represents unit as null, so null is the unit result that FSharpFunc<Unit,
                // Unit> expects.
                return null;
            }
        }

        /// <summary>
        /// Predicate for SeqModule.Filter over the Modules map that passes entries whose resolution
        /// case has tag 0. It holds no state, so a single shared Instance is used.
        /// </summary>
        [Serializable]
        internal sealed class ResolvedModuleFilter : FSharpFunc<KeyValuePair<ModuleRef, RequiredModuleStatus>, bool>
        {
            [DebuggerNonUserCode]
            internal ResolvedModuleFilter()
            {
            }
            

            public override bool Invoke(KeyValuePair<ModuleRef, RequiredModuleStatus> s)
            {
                return s.Value.resolution.Tag == 0;
            }

            internal static readonly ResolvedModuleFilter Instance = new ResolvedModuleFilter();
        }

        /// <summary>
        /// Counterpart of the tag-0 filter that passes entries whose resolution tag is 1.
        /// </summary>
        [Serializable]
        internal sealed class UnresolvedModuleFilter : FSharpFunc<KeyValuePair<ModuleRef, RequiredModuleStatus>, bool>
        {
            [DebuggerNonUserCode]
            internal UnresolvedModuleFilter()
            {
            }
            

            public override bool Invoke(KeyValuePair<ModuleRef, RequiredModuleStatus> s)
            {
                return s.Value.resolution.Tag == 1;
            }

            internal static readonly UnresolvedModuleFilter Instance = new UnresolvedModuleFilter();
        }

        /// <summary>
        /// Deferred block that writes one map entry's version constraints to the captured writer.
        /// It is built per entry so that it can be run under Indented.
        /// </summary>
        [Serializable]
        internal sealed class ModuleConstraintWriter : FSharpFunc<Unit, Unit>
        {
            public ILogCommitter writer;

            public KeyValuePair<ModuleRef, RequiredModuleStatus> Entry;

            [DebuggerNonUserCode]
            internal ModuleConstraintWriter(ILogCommitter writer, KeyValuePair<ModuleRef, RequiredModuleStatus> m)
            {
                this.writer = writer;
                this.Entry = m;
            }
            

            public override Unit Invoke(Unit unitVar0)
            {
                Entry.Value.constraints.Write(writer);
                return null;
            }
        }

        /// <summary>
        /// For each entry in the list it is given, writes a line naming either the application or
        /// the module GUID, followed by that entry's constraints in a nested block.
        /// </summary>
        [Serializable]
        internal sealed class UnresolvedModulesWriter : FSharpFunc<Unit, Unit>
        {
            public ILogCommitter writer;

            public FSharpList<KeyValuePair<ModuleRef, RequiredModuleStatus>> unresolved;

            [DebuggerNonUserCode]
            internal UnresolvedModulesWriter(ILogCommitter writer, FSharpList<KeyValuePair<ModuleRef, RequiredModuleStatus>> unresolved)
            {
                this.writer = writer;
                this.unresolved = unresolved;
            }
            

            public override Unit Invoke(Unit unitVar0)
            {
                FSharpList<KeyValuePair<ModuleRef, RequiredModuleStatus>> remaining = unresolved;
                FSharpList<KeyValuePair<ModuleRef, RequiredModuleStatus>> tail = remaining.TailOrNull;
                while (tail != null)
                {
                    KeyValuePair<ModuleRef, RequiredModuleStatus> entry = remaining.HeadOrDefault;
                    ModuleRef moduleRef = entry.Key;
                    // The application reference is written as a fixed label. Every other ModuleRef
                    // is cast to ModuleId, so a case of any other type would throw
                    // InvalidCastException here.
                    if (moduleRef is ModuleRef._Application)
                    {
                        writer.Var("application:l", "application");
                    }
                    else
                    {
                        ModuleRef.ModuleId moduleId = (ModuleRef.ModuleId)moduleRef;
                        Guid id = moduleId.item;
                        writer.Var("module", id);
                    }

                    writer.Newline();
                    // A new ModuleConstraintWriter is created for each entry because each closure
                    // captures its own entry.
                    ILogWriterExtensions.Indented(writer, new ModuleConstraintWriter(writer, entry));
                    remaining = tail;
                    tail = remaining.TailOrNull;
                }

                return null;
            }
        }

        /// <summary>
        /// Writes a resolved entry's constraints, then the file name of the resolved module's path
        /// as a path variable line.
        /// </summary>
        [Serializable]
        internal sealed class ResolvedPathWriter : FSharpFunc<Unit, Unit>
        {
            public ILogCommitter writer;

            public KeyValuePair<ModuleRef, RequiredModuleStatus> Entry;

            public ResolvedModule Module;

            [DebuggerNonUserCode]
            internal ResolvedPathWriter(ILogCommitter writer, KeyValuePair<ModuleRef, RequiredModuleStatus> m, ResolvedModule r)
            {
                this.writer = writer;
                this.Entry = m;
                this.Module = r;
            }
            

            public override Unit Invoke(Unit unitVar0)
            {
                ResolvableVersionConstraints constraints = Entry.Value.constraints;
                constraints.Write(writer);
                ILogWriterExtensions.WriteLine(writer, new LogInstr[] { LogVar.Eq("path", Module.path.Name) });
                return null;
            }
        }

        /// <summary>
        /// Writes one header line per entry: publisher, name and version separated by " / ", then
        /// the module id in parentheses. Each header is followed by a nested block from
        /// ResolvedPathWriter.
        /// </summary>
        [Serializable]
        internal sealed class ResolvedModulesWriter : FSharpFunc<Unit, Unit>
        {
            public ILogCommitter writer;

            public FSharpList<KeyValuePair<ModuleRef, RequiredModuleStatus>> resolved;

            [DebuggerNonUserCode]
            internal ResolvedModulesWriter(ILogCommitter writer, FSharpList<KeyValuePair<ModuleRef, RequiredModuleStatus>> resolved)
            {
                this.writer = writer;
                this.resolved = resolved;
            }
            

            public override Unit Invoke(Unit unitVar0)
            {
                FSharpList<KeyValuePair<ModuleRef, RequiredModuleStatus>> remaining = resolved;
                FSharpList<KeyValuePair<ModuleRef, RequiredModuleStatus>> tail = remaining.TailOrNull;
                while (tail != null)
                {
                    KeyValuePair<ModuleRef, RequiredModuleStatus> entry = remaining.HeadOrDefault;
                    // Reads the resolution's Value without checking its case, so every entry in
                    // the list this writer is given must carry a ResolvedModule.
                    ResolvedModule resolvedModule = entry.Value.resolution.Value;
                    Module module = resolvedModule.module;
                    writer.Var("modulePublisher:l", module.publisher);
                    writer.Text(" / ");
                    writer.Var("moduleName:l", module.name);
                    writer.Text(" / ");
                    writer.Var("moduleVersion:l", module.version);
                    writer.Text(" (");
                    writer.Var("moduleId", module.id);
                    writer.Text(")");
                    writer.Newline();
                    ILogWriterExtensions.Indented(writer, new ResolvedPathWriter(writer, entry, resolvedModule));
                    remaining = tail;
                    tail = remaining.TailOrNull;
                }

                return null;
            }
        }

        [Serializable]
        internal sealed partial class DiscoveriesWriter : FSharpFunc<Unit, Unit>
        {
            public IWorkspaceDiscoveryAgent @this;

            public ILogCommitter writer;

            /// <summary>
            /// Writes the Discoveries header and list, then builds the two module lists and writes
            /// each section only when its list has entries.
            /// </summary>
            public override Unit Invoke(Unit unitVar0)
            {
                ILogWriterExtensions.WriteLine(writer, "Discoveries");
                ILogWriterExtensions.Indented(writer, new DiscoveryLogAction(this.@this, writer));
                // Modules is read again before the second filter, so the map is enumerated once
                // per list. Entries with resolution tag 0 go to the Unresolved section and entries
                // with tag 1 go to the Resolved section. An entry with any other tag appears in
                // neither section.
                FSharpMap<ModuleRef, RequiredModuleStatus> modules = this.@this.Modules;
                FSharpList<KeyValuePair<ModuleRef, RequiredModuleStatus>> unresolved =
                    SeqModule.ToList(SeqModule.Filter(ResolvedModuleFilter.Instance, modules));
                modules = this.@this.Modules;
                FSharpList<KeyValuePair<ModuleRef, RequiredModuleStatus>> resolved =
                    SeqModule.ToList(SeqModule.Filter(UnresolvedModuleFilter.Instance, modules));
                // A non-null tail means the list is non-empty, so an empty section writes no
                // header.
                if (unresolved.TailOrNull != null)
                {
                    ILogWriterExtensions.WriteLine(writer, "Unresolved modules");
                    ILogWriterExtensions.Indented(writer, new UnresolvedModulesWriter(writer, unresolved));
                }

                if (resolved.TailOrNull != null)
                {
                    ILogWriterExtensions.WriteLine(writer, "Resolved modules");
                    ILogWriterExtensions.Indented(writer, new ResolvedModulesWriter(writer, resolved));
                }

                return null;
            }
        }

        [Serializable]
        internal sealed partial class AgentWriter : FSharpFunc<ILogCommitter, Unit>
        {
            public IWorkspaceDiscoveryAgent @this;

            /// <summary>
            /// Writes the agent line using the descriptor obtained through the
            /// IProcessAgent&lt;Unit&gt; view of the agent, then nests the discovery dump under it.
            /// </summary>
            public override Unit Invoke(ILogCommitter writer)
            {
                ILogWriterExtensions.WriteLine(writer, new LogInstr[] { LogVar.Of("agent:l", ((IProcessAgent<Unit>)this.@this).Descriptor) });
                ILogWriterExtensions.Indented(writer, new DiscoveriesWriter(this.@this, writer));
                return null;
            }
        }
    }
}
