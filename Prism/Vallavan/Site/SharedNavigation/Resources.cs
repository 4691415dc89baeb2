/*
 * Defines a tree of site pages in which each PageResource holds its parent, and Path() builds a
 * URL by walking up that chain and then adding query parameters and an anchor. The static pages in
 * Resources and RootPage form the fixed tree, and PageLink and AnchorLink hang pages under Learn.
 * Id and Query return new pages instead of changing the original. Equals and the descendant checks
 * compare pages by their built paths.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommunityToolkit.Diagnostics;

namespace Vallavan.Site.SharedNavigation
{
    public static class Resources
    {
        public const string LearnRoute = RootPage.Route + "PrismForAL/Learn/";
        /// <summary>
        /// Root has no parent, so its name is not prefixed and this page's path is "/PrismForAL".
        /// </summary>
        static private readonly PageResource PrismForAL = new PageResource(RootPage.Root, "PrismForAL");
        public static readonly PageResource Learn = new PageResource(PrismForAL, "Learn");
    }

    public class PageLink : PageResource
    {
        public PageLink(string name, string title, string description)
            : base(Resources.Learn, name, title, description) { }
    }

    public class AnchorLink : PageResource
    {
        /// <summary>
        /// Path gives "/PrismForAL/Learn/{name}#{anchor}", and the description is always null.
        /// </summary>
        public AnchorLink(string name, string anchor, string title)
            : base(Resources.Learn, name, anchor, title, null) { }
    }

    public class RootPage : PageResource
    {
        public const string Route = "/";

        public static readonly PageResource Root = new PageResource(null, "", "Vallavan", "Deep code insight for Microsoft Dynamics NAV and Business Central.");

        public RootPage(string name, string title, string description = null)
            : base(Root, name, title, description)
        {
            // These checks run after the base constructor has stored the values, and a null
            // argument throws ArgumentNullException.
            Guard.IsNotNull(name);
            Guard.IsNotNull(title);
        }
    }

    public class PageResource
    {
        public readonly PageResource Parent;
        public readonly string Name, Anchor;
        public readonly string Title, Description;

        private readonly ReadOnlyDictionary<string, object> Parameters;

        public PageResource(PageResource parent, string name, string title = null, string description = null)
        {
            Parent = parent;
            Name = name;
            Title = title;
            Description = description;
        }

        private PageResource(PageResource parent, string name, string anchor)
            : this(parent, name, null, null) => Anchor = anchor;

        public PageResource(PageResource parent, string name, string anchor, string title, string description)
            : this(parent, name, anchor) { Title = title; Description = description; }

        private PageResource(PageResource page, ReadOnlyDictionary<string, object> parameters)
            : this(page.Parent, page.Name, page.Title, page.Description) => Parameters = parameters;

        public string Path()
        {
            // The parent prefix is skipped when there is no grandparent, so Root gives "/" and
            // PrismForAL gives "/PrismForAL". Learn then becomes "/PrismForAL/Learn".
            var path = new System.Text.StringBuilder((Parent?.Parent == null ? "" : Parent.Path()) + $"/{Name}");
            if (Parameters != null)
            {
                // The first pair gets '?' and later pairs get '&', with keys and the string form
                // of each value URL-encoded.
                char c = '?';
                foreach (KeyValuePair<string, object> kv in Parameters)
                {
                    path.Append($"{c}{System.Web.HttpUtility.UrlEncode(kv.Key)}={System.Web.HttpUtility.UrlEncode($"{kv.Value}")}");
                    c = '&';
                }
            }
            if (Anchor != null) path.Append($"#{Anchor}");

            return path.ToString();
        }

        /// <summary>
        /// The copy keeps the parent and name with the given anchor, but its title, description and
        /// parameters are null.
        /// </summary>
        public PageResource Id(string id) => new PageResource(Parent, Name, id);

        public PageResource Query(string key, object value)
        {
            // Existing parameters are copied so that this page stays unchanged, and a repeated key
            // replaces the earlier value.
            var parameters = Parameters == null ?
                new System.Collections.Generic.Dictionary<string, object>() :
                new System.Collections.Generic.Dictionary<string, object>(Parameters);
            parameters[key] = value;
            return new PageResource(this, new ReadOnlyDictionary<string, object>(parameters));
        }

        /// <summary>
        /// Pages are equal when their built paths match, including the query and anchor. A null
        /// page gives false.
        /// </summary>
        public bool Equals(PageResource page) => page?.Path().Equals(this?.Path()) ?? false;

        /// <summary>
        /// Walks up the parent chain until a parent equals page, and returns false once the root is
        /// passed.
        /// </summary>
        public bool IsDescendantOf(PageResource page) =>
            !page.Equals(Parent) ? Parent?.IsDescendantOf(page) ?? false : true;

        public bool IsDescendantOfOrSelf(PageResource page) => IsDescendantOf(page) || Equals(page);

        public PageResource GetSubPage(string suffix, bool generateUnknown = true)
        {
            if (suffix == null || suffix.Length < 1) return this;

            // Reflection finds a public field of the runtime type named suffix, and only fields of
            // type PageResource are returned.
            var field = GetType().GetField(suffix);
            if (field == null || !typeof(PageResource).IsAssignableFrom(field.FieldType))
                return generateUnknown ? new PageResource(this, suffix, Title, Description) : this;

            return (PageResource)field.GetValue(this);
        }
    }
}
