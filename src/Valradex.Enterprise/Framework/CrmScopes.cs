/*
 * Named scopes for CRM items: four record kinds, plus Recent and Popular.
 */
namespace Valradex.Enterprise.Framework
{
    public enum CrmScopes
    {
        Account,
        Contact,
        Opportunity,
        Lead,
        Recent,
        Popular
    }
}
