/*
 * Template list scopes, from the user's own to the whole company's, each with a display label.
 */
using System.ComponentModel;

namespace Valradex.Enterprise.Framework
{
    public enum MessageTemplateScopes
    {
        [Description("My Templates")] User,
        [Description("Team Templates")] Team,
        [Description("Company Templates")] Account
    }
}
