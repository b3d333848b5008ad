/*
 * Scopes for document lists, each with a display label in a Description attribute; for example,
 * Mru reads "Recently Used".
 */
using System.ComponentModel;

namespace Valradex.Enterprise.Framework
{
    public enum DocumentScopes
    {
        [Description("Recently Used")]
        Mru,

        [Description("Recently Uploaded")]
        RecentUploads,

        [Description("My Files")]
        User,

        [Description("Team Files")]
        Team,

        [Description("Company Files")]
        Account
    }
}
