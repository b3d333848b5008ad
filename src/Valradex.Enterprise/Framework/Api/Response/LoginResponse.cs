/*
 * The login reply: an auth token under "token" and user defaults under "defaults", alongside
 * Success and Message.
 */
using System;
using System.Runtime.Serialization;

namespace Valradex.Enterprise.Framework.Api.Response
{
    [DataContract]
    public class LoginResponse : ApiResponse
    {
        [DataMember(Name = "token")]
        public String Token { get; set; }

        [DataMember(Name = "defaults")]
        public Entities.UserDefaults Defaults { get; set; }
    }
}
