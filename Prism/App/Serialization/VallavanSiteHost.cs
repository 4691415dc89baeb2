/*
 * Sets up the shared site object once, when this type is first used, and lists the site's named
 * resource values lazily. The static constructor assigns the site's trace, its current instance
 * for the production environment using Serilog's global logger, and its environment-changed event,
 * in that order. It writes the site's stage counter after each step. SiteResourceEnumerator is an
 * F# sequence state machine: each GenerateNext call reads one member of the wrapped site, pairs it
 * with a fixed key and moves to the next state. As a result, values are read during enumeration,
 * not when the sequence is built.
 */
namespace App.Serialization
{
    static partial class VallavanSiteHost
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static int InitStage;
        static VallavanSiteHost()
        {
            Vallavan.Prism.Site.VallavanSite.trace = new Vallavan.Basis.Trace<Vallavan.Prism.Site.VallavanSite>(Vallavan.Basis.PrismActivitySources.activitySource);
            // The stage counter is written after each assignment, so if a later step throws, its
            // value shows how far this constructor got: 2 after the trace, 3 after the current
            // instance, 4 once the event exists.
            Vallavan.Prism.Site.VallavanSite.initStage = 2;
            // Serilog.Log.Logger is read at this moment, so the site receives whatever global
            // logger is configured when this constructor runs.
            Vallavan.Prism.Site.VallavanSite.current = new Vallavan.Prism.Site.VallavanSite(Vallavan.Prism.Site.SiteEnvironment.Production, Serilog.Log.Logger);
            Vallavan.Prism.Site.VallavanSite.initStage = 3;
            Vallavan.Prism.Site.VallavanSite.environmentChanged = new Microsoft.FSharp.Control.FSharpEvent<Vallavan.Prism.Site.SiteEnvironment> ();
            Vallavan.Prism.Site.VallavanSite.initStage = 4;
        }
        [System.Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
        [System.Runtime.CompilerServices.SpecialName]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed partial class SiteResourceEnumerator : Microsoft.FSharp.Core.CompilerServices.GeneratedSequenceBase<Vallavan.Prism.Site.SiteResourceKeyValuePair>
        {
            /// <summary>
            /// The site whose members each step reads; a fresh enumerator made from this one wraps
            /// the same site.
            /// </summary>
            public Vallavan.Prism.Site.VallavanSite @this;

            /// <summary>
            /// Read only by the VersionUri step.
            /// </summary>
            public Vallavan.License.PrismApplicationProfile profile;

            /// <summary>
            /// Read only by the LicenseIssue and InvalidLicense steps.
            /// </summary>
            public string licenseHash;

            /// <summary>
            /// State 0 marks a fresh enumerator. States 1 to 13 name the next step to yield, 14
            /// means the last pair has been yielded, and 15 means finished.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public int state;

            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Prism.Site.SiteResourceKeyValuePair current;

            /// <summary>
            /// Returns 1 when current holds a new pair and 0 when the sequence has ended; the next
            /// parameter is never assigned. Trace: state 0 falls to default and yields Environment,
            /// moving to state 1. State 1 yields Home, and so on until state 13 yields
            /// InvalidLicense and moves to 14. The following call sets 15 and returns 0, giving 14
            /// pairs in all.
            /// </summary>
            public override int GenerateNext(ref System.Collections.Generic.IEnumerable<Vallavan.Prism.Site.SiteResourceKeyValuePair> next)
            {
                switch (this.state)
                {
                    case 1:
                        this.state = 2;
                        this.current = (new Vallavan.Prism.Site.SiteResourceKeyValuePair("Home", this.@this.environment.Root(null)));
                        return 1;
                    case 2:
                        this.state = 3;
                        this.current = (new Vallavan.Prism.Site.SiteResourceKeyValuePair("Learn", this.@this.Learn));
                        return 1;
                    case 3:
                        this.state = 4;
                        this.current = (new Vallavan.Prism.Site.SiteResourceKeyValuePair("UpgradeToStandardEdition", this.@this.UpgradeToStandardEdition));
                        return 1;
                    case 4:
                        this.state = 5;
                        this.current = (new Vallavan.Prism.Site.SiteResourceKeyValuePair("Download", this.@this.Download));
                        return 1;
                    case 5:
                        this.state = 6;
                        this.current = (new Vallavan.Prism.Site.SiteResourceKeyValuePair("VersionUri", this.@this.VersionUri(profile)));
                        return 1;
                    case 6:
                        this.state = 7;
                        this.current = (new Vallavan.Prism.Site.SiteResourceKeyValuePair("TelemetryCheck", this.@this.TelemetryCheck));
                        return 1;
                    case 7:
                        this.state = 8;
                        this.current = (new Vallavan.Prism.Site.SiteResourceKeyValuePair("TelemetryCreate", this.@this.TelemetryCreate));
                        return 1;
                    case 8:
                        this.state = 9;
                        this.current = (new Vallavan.Prism.Site.SiteResourceKeyValuePair("FeedbackService", this.@this.FeedbackService));
                        return 1;
                    case 9:
                        this.state = 10;
                        this.current = (new Vallavan.Prism.Site.SiteResourceKeyValuePair("PrivacyPolicy", this.@this.PrivacyPolicy));
                        return 1;
                    case 10:
                        this.state = 11;
                        this.current = (new Vallavan.Prism.Site.SiteResourceKeyValuePair("LicenseServiceCheck", this.@this.LicenseServiceCheck));
                        return 1;
                    case 11:
                        this.state = 12;
                        this.current = (new Vallavan.Prism.Site.SiteResourceKeyValuePair("LicenseTrialCreate", this.@this.LicenseTrialCreate));
                        return 1;
                    case 12:
                        this.state = 13;
                        this.current = (new Vallavan.Prism.Site.SiteResourceKeyValuePair("LicenseIssue", this.@this.LicenseIssue(licenseHash)));
                        return 1;
                    case 13:
                        this.state = 14;
                        this.current = (new Vallavan.Prism.Site.SiteResourceKeyValuePair("InvalidLicense", this.@this.InvalidLicense(licenseHash)));
                        return 1;
                    case 14:
                        this.state = 15;
                        // Clearing current makes LastGenerated report null once the sequence is
                        // done.
                        this.current = null;
                        return 0;
                    case 15:
                        this.current = null;
                        return 0;
                    // The default branch catches state 0 and any unlisted value, so the sequence
                    // starts at Environment and runs through every step.
                    default:
                        this.state = 1;
                        this.current = (new Vallavan.Prism.Site.SiteResourceKeyValuePair("Environment", this.@this.environment));
                        return 1;
                }
            }

            public override void Close()
            {
                // Moving straight to 15 makes every later GenerateNext return 0 without reading
                // the site again.
                this.state = 15;
            }

            /// <summary>
            /// Every branch returns false, so closing never asks for extra cleanup, whatever the
            /// state.
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    switch (this.state)
                    {
                        case 2:
                        
                        case 3:
                        
                        case 4:
                        
                        case 5:
                        
                        case 6:
                        
                        case 7:
                        
                        case 8:
                        
                        case 9:
                        
                        case 10:
                        
                        case 11:
                        
                        case 12:
                        
                        case 13:
                        
                        case 14:
                        return false;
                        default:
                        return false;
                        case 1:
                        
                        case 17:
                        return false;
                    }
                }
            }

            [System.Diagnostics.DebuggerNonUserCode]
            public override Vallavan.Prism.Site.SiteResourceKeyValuePair LastGenerated
            {
                get
                {
                    return this.current;
                }
            }

            [System.Diagnostics.DebuggerNonUserCode]
            public override System.Collections.Generic.IEnumerator<Vallavan.Prism.Site.SiteResourceKeyValuePair> GetFreshEnumerator()
            {
                // Builds a new enumerator over the same site, profile and hash, starting from
                // state 0 with no current pair. Each enumeration therefore begins again at
                // Environment and rereads every member.
                return new SiteResourceEnumerator(this.@this, profile, licenseHash, 0, null);
            }
        }
    }
}
