using Intel.SSR.Services.HostInterface;
using System;

namespace Intel.SSR.Actions.Scan
{
    /// <summary>
    /// SvCrbDetection finds the board by the id that it answers through the host interface.
    /// </summary>
    public class SvCrbDetection
    {
        private IHostInterface hostInterface;

        public SvCrbDetection(IHostInterface hostInterface, stlibs.stlibs stlibs)
        {
            this.hostInterface = hostInterface;
        }

        /// <summary>
        /// Returns the first of the dev ids whose details carry the board id; otherwise - null.
        /// </summary>
        public String DetectBoard(String[] linkToDevID)
        {
            // The board id is read once, so the order of linkToDevID decides which match wins.
            String boardId = hostInterface.ReadBoardId();
            foreach (String devId in linkToDevID)
            {
                // Matches a boardid attribute on details elements at any depth under that module.
                if (ModulesDBMaster.IsSectionExists(devId + "//details", boardId, "boardid"))
                    return devId;
            }
            return null;
        }
    }
}
