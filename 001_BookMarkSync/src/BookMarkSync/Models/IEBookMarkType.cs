/*
 * Classifies a bookmark entry as a directory or a file, with Unknow as the default zero value.
 */
namespace BookMarkSync.Models
{
    public enum IEBookMarkType
    { 
        Unknow,
        Directory,
        File
    }
}
