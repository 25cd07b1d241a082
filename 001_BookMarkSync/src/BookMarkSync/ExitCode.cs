/*
 * Names the process exit codes -1, 0, 1 and 2.
 */
using BookMarkSync.Node;

namespace BookMarkSync
{
    public enum ExitCode 
    {
        SHOWHINT = -1,
        SUCCESS = 0,
        ERROR = 1,
        NOTDONE = 2
    }
}
