/*
 * Extension helpers over workspace Module and ModuleDependency values: they answer questions about
 * a module's settings, resolve optional settings against defaults from
 * Support.BuiltInModuleCatalog, add dependencies by building a new Module, and write dependencies
 * to an ILogWriter. Unset F# options arrive as null, so every resolver tests for null before
 * reading Value. The nested FSharpFunc classes are the predicates and the log callback handed to
 * SetModule.Exists, SeqModule.Exists and ILogWriterExtensions.Indented.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Reflection;
using FunctionalExtensions;
using Vallavan.Space;
using UlidExtensions;
namespace Vallavan.Workspace
{
    [AutoOpen]
    public static partial class ModuleExtensions
    {
        public static Boolean HasExposureSetting(ResourceExposurePolicy policy)
        {
            // True when at least one of allowDebugging, allowDownloadingSource or
            // includeSourceInSymbolFile holds a value; the value itself, even false, does not
            // matter.
            return ((((policy.allowDebugging) != null) ? ((policy.allowDebugging)) : (((policy.allowDownloadingSource) != null) ? ((policy.allowDownloadingSource)) : (null)))!=null)||((policy.includeSourceInSymbolFile)!=null);
        }
        /// <summary>
        /// Returns a new Module with every field copied and the dependency added to the dependency
        /// set; the input module is left as it was.
        /// </summary>
        public static Module WithDependency(Module @this,ModuleDependency dependency)
        {
            Guid ownId=@this.id,
             dependencyId=dependency.moduleId;
            // A dependency on the module's own id is rejected before the set is searched.
            if((ownId.Equals(dependencyId))==true) throw new Exception("Module cannot have a dependency to itself.");
            // Redundant means an existing dependency with the same moduleId and an equal
            // magicScope; the same id with a different scope is accepted.
            if( SetModule.Exists(ModuleExtensions.RedundantDependencyPredicate.New(dependency),@this.dependencies)==true) throw new Exception("Module cannot have a redundant dependency.");
            return new Module(@this.property0,@this.id,@this.name,@this.publisher,@this.property4,@this.property5,@this.version,@this.property7,@this.property8,@this.property9,@this.property10,@this.property11,@this.dependencies.Add(dependency),@this.property13,@this.applicationVersion,@this.property15,@this.showMyCode,@this.resourceExposurePolicy,@this.target,@this.property19,@this.property20,@this.property21,@this.property22,@this.property23,@this.property24,@this.property25,@this.minimumVersion,@this.propagateDependencies,@this.property28,@this.property29,@this.property30,@this.property31,@this.property32,@this.property33,@this.property34,@this.property35,@this.property36,@this.property37);
        }
        public static Boolean HasApplicationDependency(Module module)
        {
            // Looks for any dependency whose moduleId equals the system module id from the
            // catalog.
            return SetModule.Exists(ModuleExtensions.ApplicationDependencyPredicate.Instance,module.dependencies);
        }
        public static Boolean RequiresVersionCheck(Module module)
        {
            Guid moduleId=module.id,
             systemId=Support.BuiltInModuleCatalog.SystemModuleData.Value.id;
            // Needs both conditions: the module is not the system module itself, and
            // applicationVersion is set. This is the same test WithApplicationDependency uses to
            // decide whether to add anything.
            return Operators.op_Inequality(moduleId.Equals(systemId),true)&&((module.applicationVersion)!=null);
        }
        public static FSharpOption<VersionConstraint> GetVersionConstraint(Module module)
        {
            // An unset applicationVersion and a string that System.Version cannot parse both give
            // None. For example, "21.0" gives AtLeast 21.0 and "abc" gives None.
            var versionOption=module.applicationVersion;
            if((versionOption)!=null)
            {
                var versionText=versionOption.Value;
                global::System.Version parsed=null;
                if(global::System.Version.TryParse(versionText,out parsed))
                {
                    return FSharpOption<VersionConstraint>.Some(VersionConstraint.NewAtLeast( parsed));
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        public static Module WithApplicationDependency(Module module)
        {
            Guid moduleId=module.id,
             systemId=Support.BuiltInModuleCatalog.SystemModuleData.Value.id;
            // When the module qualifies, as in RequiresVersionCheck, a dependency is built from
            // the catalog's system dependency fields, with the module's own applicationVersion
            // text passed after versionNumber. Otherwise the module is returned unchanged. Because
            // the dependency goes through WithDependency, it throws if an equal-scoped dependency
            // on that id already exists.
            return (Operators.op_Inequality(moduleId.Equals(systemId),true)&&((module.applicationVersion)!=null))?(WithDependency(module,new ModuleDependency(
             Support.BuiltInModuleCatalog.SystemModuleData.Value.dependency.Value.moduleId,
             Support.BuiltInModuleCatalog.SystemModuleData.Value.dependency.Value.moduleName,
             Support.BuiltInModuleCatalog.SystemModuleData.Value.dependency.Value.publisherName,
             Support.BuiltInModuleCatalog.SystemModuleData.Value.dependency.Value.versionNumber,
             module.applicationVersion.Value,
             Support.BuiltInModuleCatalog.SystemModuleData.Value.dependency.Value.compatibilityKey,
             Support.BuiltInModuleCatalog.SystemModuleData.Value.dependency.Value.magicScope
            ))):(module);
        }
        public static Boolean ResolvePropagation(Module module)
        {
            var showMyCode=module.showMyCode;
            var policy=module.resourceExposurePolicy;
            // Precedence when both are set: the policy's includeSourceInSymbolFile wins, and
            // showMyCode is the fallback. With only showMyCode set, it is used; with only the
            // policy set, AllowsSourceAccess decides; with neither set, the result is false. For
            // example, showMyCode = true and includeSourceInSymbolFile = false give false.
            if((showMyCode)!=null)
            {
                if((policy)!=null)
                {
                    var showMyCodeValue=showMyCode.Value;
                    var policyValue=policy.Value;
                    var includeSource=policyValue.includeSourceInSymbolFile;
                    return (includeSource)!=null?(includeSource.Value):(showMyCodeValue);
                }
                else
                {
                    var onlyShowMyCode=showMyCode.Value;
                    return onlyShowMyCode;
                }
            }
            else
            {
                if((policy)!=null)
                {
                    var onlyPolicy=policy.Value;
                    return AllowsSourceAccess(onlyPolicy);
                }
                else
                {
                    return false;
                }
            }
        }
        public static Boolean ResolveShowMyCode(Module module)
        {
            var showMyCode=module.showMyCode;
            var defaultValue=Support.BuiltInModuleCatalog.FirstFlag.Value;
            // An unset showMyCode falls back to the catalog's FirstFlag.
            return (showMyCode)!=null?(showMyCode.Value):(defaultValue);
        }
        public static Boolean ResolveIncludeFlag(Module module)
        {
            var propagate=module.propagateDependencies;
            var defaultValue=Support.BuiltInModuleCatalog.SecondFlag.Value;
            // An unset propagateDependencies falls back to the catalog's SecondFlag.
            return (propagate)!=null?(propagate.Value):(defaultValue);
        }
        public static Boolean IsMicrosoftPublisher(Module module)
        {
            // The comparison ignores case, so "microsoft" also matches.
            return global::System.String.Equals("Microsoft",module.publisher,StringComparison.OrdinalIgnoreCase);
        }
        public static Boolean IsApplicationName(Module module)
        {
            return global::System.String.Equals("Application",module.name,StringComparison.OrdinalIgnoreCase);
        }
        public static Boolean MatchesModuleRef(Module @this,ModuleRef moduleRef)
        {
            // The _Application case matches by module name, ignoring case. Every other case is
            // cast to ModuleId and matched by id.
            if((moduleRef)is ModuleRef._Application)
            {
                return global::System.String.Equals("Application",@this.name,StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                var idRef=( moduleRef)as ModuleRef.ModuleId;
                var refId=idRef.item;
                var ownId=@this.id;
                return refId.Equals(ownId);
            }
        }
        public static ModuleTarget GetDefaultTarget(Module module)
        {
            // The module argument is not read; the catalog default is always returned.
            return Support.BuiltInModuleCatalog.DefaultModuleTarget.Value;
        }
        public static ModuleTarget ResolveTarget(Module module)
        {
            var target=module.target;
            var defaultTarget=Support.BuiltInModuleCatalog.DefaultModuleTarget.Value;
            return (target)!=null?(target.Value):(defaultTarget);
        }
        public static FSharpOption<VersionConstraint> GetMinimumVersionConstraint(Module module)
        {
            // Works like GetVersionConstraint but reads minimumVersion: unset or unparseable text
            // gives None.
            var versionOption=module.minimumVersion;
            if((versionOption)!=null)
            {
                var versionText=versionOption.Value;
                global::System.Version parsed=null;
                if(global::System.Version.TryParse(versionText,out parsed))
                {
                    return FSharpOption<VersionConstraint>.Some(VersionConstraint.NewAtLeast( parsed));
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        public static Boolean HasDependencyOn(Module @this,Guid moduleId)
        {
            var dependencies=@this.dependencies;
            // Seq.exists stops at the first dependency whose moduleId matches.
            return SeqModule.Exists(ModuleExtensions.ModuleIdPredicate.New(moduleId),dependencies);
        }
        public static Boolean HasDependencyOn(Module @this,Guid moduleId,FSharpFunc<ModuleDependency,Boolean> check)
        {
            var dependencies=@this.dependencies;
            // The check is called only on dependencies whose id matches, so it never sees the
            // others. The result is true if any such dependency passes the check.
            return SeqModule.Exists(ModuleExtensions.ModuleIdAndCheckPredicate.New(moduleId,check),dependencies);
        }
        /// <summary>
        /// Writes "publisher / name / constraint", with "-" when there is no version constraint,
        /// followed by the module id in parentheses.
        /// </summary>
        public static void WriteDependency(ModuleDependency @this,Vallavan.Basis.ILogWriter writer,[OptionalArgument] FSharpOption<Boolean> withId)
        {
            writer.Var("publisher",@this.publisherName);
            writer.Text(" / ");
            writer.Var("name",@this.moduleName);
            writer.Text(" / ");
            var versionConstraint=GetDependencyVersionConstraint(@this);
            if((versionConstraint)!=null)
            {
                versionConstraint.Value.Write(writer);
            }
            else
            {
                writer.Text("-");
            }
            var hideId=FSharpOption<Boolean>.Some(false);
            // Only an explicit Some(false) hides the id. When withId is omitted (None) or
            // Some(true), the id is printed.
            if((Operators.op_Inequality(withId,hideId))==true)
            {
                writer.Text(" (");
                writer.Var("moduleId",@this.moduleId);
                writer.Text(" )");
            }
        }
        public static void WriteDependencyLog(ModuleDependency @this,Vallavan.Basis.ILogWriter writer)
        {
            Vallavan.Basis.ILogWriterExtensions.WriteLine(writer,"Module dependency");
            // The header goes on its own line. The dependency details are written inside the
            // indented block that Indented runs through DependencyLogAction.
            Vallavan.Basis.ILogWriterExtensions.Indented(writer,ModuleExtensions.DependencyLogAction.New(@this,writer));
        }
        public static Boolean IsActiveDependency(ModuleDependency dependency)
        {
            var magic=dependency.magicScope;
            if((magic)!=null)
            {
                // Tags 0 and 2, logged as "Application" and "System" by DependencyLogAction, are
                // inactive. Any other tag, and an unset magicScope, counts as active.
                var tag=magic.Value.Tag;
                switch(tag)
                {
                    case 0:
                    case 2:
                        return false;
                    default:
                        return true;
                }
            }
            else
            {
                return true;
            }
        }
        [global::System.Serializable]
        internal sealed class RedundantDependencyPredicate:Microsoft.FSharp.Core.FSharpFunc<ModuleDependency,Boolean>
        {
            /// <summary>
            /// The dependency being added, captured so that each existing dependency can be
            /// compared with it.
            /// </summary>
            public ModuleDependency dependency;
            public override Boolean Invoke(ModuleDependency d)
            {
                Guid existingId=d.moduleId,
                 newId=dependency.moduleId;
                if((existingId.Equals(newId))==true)
                {
                    // Operators.Equals compares the scopes structurally, so two unset scopes count
                    // as equal.
                    return Operators.Equals(d.magicScope,dependency.magicScope);
                }
                else
                {
                    return false;
                }
            }
            public static RedundantDependencyPredicate New(ModuleDependency dependency)
            {
                return new RedundantDependencyPredicate{dependency=dependency};
            }
        }
        [global::System.Serializable]
        internal sealed class ApplicationDependencyPredicate:Microsoft.FSharp.Core.FSharpFunc<ModuleDependency,Boolean>
        {
            public override Boolean Invoke(ModuleDependency dep)
            {
                Guid dependencyId=dep.moduleId,
                 systemId=Support.BuiltInModuleCatalog.SystemModuleData.Value.id;
                return dependencyId.Equals(systemId);
            }
            /// <summary>
            /// A single shared instance is enough, because the predicate captures no state.
            /// </summary>
            public static readonly ApplicationDependencyPredicate Instance=new ApplicationDependencyPredicate();
        }
        [global::System.Serializable]
        internal sealed class ModuleIdPredicate:Microsoft.FSharp.Core.FSharpFunc<ModuleDependency,Boolean>
        {
            public Guid moduleId;
            public override Boolean Invoke(ModuleDependency dep)
            {
                Guid dependencyId=dep.moduleId;
                // Only the moduleId is compared; other dependency fields are ignored.
                return dependencyId.Equals(moduleId);
            }
            public static ModuleIdPredicate New(Guid moduleId)
            {
                return new ModuleIdPredicate{moduleId=moduleId};
            }
        }
        [global::System.Serializable]
        internal sealed class ModuleIdAndCheckPredicate:Microsoft.FSharp.Core.FSharpFunc<ModuleDependency,Boolean>
        {
            public Guid moduleId;
            /// <summary>
            /// The extra test, applied only after the ids match.
            /// </summary>
            public FSharpFunc<ModuleDependency,Boolean> check;
            public override Boolean Invoke(ModuleDependency dep)
            {
                Guid dependencyId=dep.moduleId;
                if((dependencyId.Equals(moduleId))==true)
                {
                    return check.Invoke(dep);
                }
                else
                {
                    return false;
                }
            }
            public static ModuleIdAndCheckPredicate New(Guid moduleId,FSharpFunc<ModuleDependency,Boolean> check)
            {
                return new ModuleIdAndCheckPredicate{moduleId=moduleId,check=check};
            }
        }
        [global::System.Serializable]
        internal sealed class DependencyLogAction:Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit,Microsoft.FSharp.Core.Unit>
        {
            public ModuleDependency @this;
            public Vallavan.Basis.ILogWriter writer;
            /// <summary>
            /// Writes the dependency line with its id, ends the line, then adds a DependencyMagic
            /// entry only when magicScope is set. It returns null, which is the F# unit value.
            /// </summary>
            public override Microsoft.FSharp.Core.Unit Invoke(Microsoft.FSharp.Core.Unit unit)
            {
                WriteDependency(@this,writer,FSharpOption<Boolean>.Some(true));
                Vallavan.Basis.ILogWriterExtensions.WriteLine(writer,global::System.Array.Empty<Vallavan.Basis.LogInstr>());
                var magic=@this.magicScope;
                if((magic)!=null)
                {
                    switch(magic.Value.Tag)
                    {
                        case 2:
                            writer.Eq("DependencyMagic","System");
                            return null;
                        case 0:
                            writer.Eq("DependencyMagic","Application");
                            return null;
                        default:
                            // This label is written for every tag other than 0 and 2.
                            writer.Eq("DependencyMagic","Propagted");
                            return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            public static DependencyLogAction New(ModuleDependency @this,Vallavan.Basis.ILogWriter writer)
            {
                return new DependencyLogAction{@this=@this,writer=writer};
            }
        }
    }
}
