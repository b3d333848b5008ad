/*
 * The common reply fields: a Success flag, plus the Message that becomes the failure text when
 * Success is false.
 */
using System;
using System.Runtime.Serialization;

namespace Valradex.Enterprise.Framework.Api
{
    [DataContract]
    public class ApiResponse
    {
        [DataMember]
        public Boolean Success { get; set; }

        [DataMember]
        public String Message { get; set; }
    }
}
