/*
 * The signed-in user's profile and service flags, with a nested group of defaults. The constructor
 * creates Defaults, and its setter is private, so a constructed User has non-null Defaults whose
 * fields callers change in place.
 */
using System;

namespace Valradex.Enterprise.Framework.Entities
{
    public class User
    {
        public String Name { get; set; }

        public String Email { get; set; }

        public String LiveUrl { get; set; }
        
        public String AvatarUrl { get; set; }

        public Boolean HasSalesforce { get; set; }

        public Boolean HasTurboBridge { get; set; }

        public UserDefaults Defaults { get; private set; }
        
        public class UserDefaults
        {
            public Boolean RollCallEnabled { get; set; }

            public String Passcode { get; set; }

            /// <summary>
            /// Null until something assigns it.
            /// </summary>
            public String[] Stages { get; set; }

            public String InviteSubject { get; set; }

            public String InviteBody { get; set; }
        }

        public User()
        {
            Defaults = new UserDefaults();
        }
    }
}
