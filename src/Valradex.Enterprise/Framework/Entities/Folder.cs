using System;

namespace Valradex.Enterprise.Framework.Entities
{
    /// <summary>
    /// A folder in a template or file listing; Children is the number of items it holds.
    /// </summary>
    public class Folder
    {
        public String Key { get; set; }

        public String Name { get; set; }

        public Int32 Children { get; set; }
    }
}
