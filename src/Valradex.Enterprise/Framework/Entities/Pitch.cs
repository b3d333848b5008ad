/*
 * A data contract with no members, so no JSON field is read into it.
 */
using System.Runtime.Serialization;

namespace Valradex.Enterprise.Framework.Entities
{
    [DataContract]
    public class Pitch
    {
    }
}
