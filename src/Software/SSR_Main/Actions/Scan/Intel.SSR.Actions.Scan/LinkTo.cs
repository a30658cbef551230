using System;

namespace Intel.SSR.Actions.Scan
{
    /// <summary>
    /// A board that a CPU module links to.
    /// </summary>
    public class LinkTo
    {
        /// <summary>
        /// The dev id of the linked board module, from its DevID attribute.
        /// </summary>
        public String DevID { get; set; }
    }
}
