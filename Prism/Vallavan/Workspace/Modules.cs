/*
 * Static entry points to the built-in module data and defaults held in
 * Support.BuiltInModuleCatalog, plus string helpers for parsing and comparing versions. Each
 * property returns the catalog value directly. IsVersionCompatibleString builds on
 * TryParseVersion.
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
    [RequireQualifiedAccess]
    public static class Modules
    {
        public static BasicModuleData System
        {
            get
            {
                return Support.BuiltInModuleCatalog.SystemModuleDataValue;
            }
        }
        public static BasicModuleData SystemApplication
        {
            get
            {
                return Support.BuiltInModuleCatalog.SystemApplicationModuleDataValue;
            }
        }
        public static BasicModuleData Application
        {
            get
            {
                return Support.BuiltInModuleCatalog.ApplicationModuleDataValue;
            }
        }
        public static BasicModuleData BaseApplication
        {
            get
            {
                return Support.BuiltInModuleCatalog.BaseApplicationModuleDataValue;
            }
        }
        public static Module Artificial
        {
            get
            {
                return Support.BuiltInModuleCatalog.ArtificialModuleValue;
            }
        }
        public static Boolean DefaultShowMyCode
        {
            get
            {
                return Support.BuiltInModuleCatalog.FirstFlagValue;
            }
        }
        public static ModuleTarget DefaultTarget
        {
            get
            {
                return Support.BuiltInModuleCatalog.DefaultModuleTargetValue;
            }
        }
        public static Boolean DefaultPropagateDependencies
        {
            get
            {
                return Support.BuiltInModuleCatalog.SecondFlagValue;
            }
        }
        /// <summary>
        /// Wraps System.Version.TryParse as an F# option: None when parsing fails, for example for
        /// "abc".
        /// </summary>
        public static FSharpOption<global::System.Version> TryParseVersion(String version)
        {
            global::System.Version parsed=null;
            if(global::System.Version.TryParse(version,out parsed))
            {
                return FSharpOption<global::System.Version>.Some( parsed);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// When both strings parse, only the major parts are compared, so "20.1" and "20.5" are
        /// compatible but "20.1" and "21.0" are not. If either string fails to parse, the fallback
        /// is trimmed, case-insensitive text equality, so " beta " matches "BETA".
        /// </summary>
        public static Boolean IsVersionCompatibleString(String sourceVersion,String targetVersion)
        {
            var sourceParsed=TryParseVersion(sourceVersion);
            var targetParsed=TryParseVersion(targetVersion);
            if((sourceParsed)!=null)
            {
                if((targetParsed)!=null)
                {
                    var target=targetParsed.Value;
                    var source=sourceParsed.Value;
                    return (source.Major)==(target.Major);
                }
                else
                {
                    return global::System.String.Equals(sourceVersion.Trim(),targetVersion.Trim(),StringComparison.OrdinalIgnoreCase);
                }
            }
            else
            {
                return global::System.String.Equals(sourceVersion.Trim(),targetVersion.Trim(),StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
