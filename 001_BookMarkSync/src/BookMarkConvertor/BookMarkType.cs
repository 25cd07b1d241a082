/*
 * Maps bookmark kinds to the serialized strings "url" and "folder", with Unknown as the default
 * zero value.
 */
using System.Runtime.Serialization;

namespace BookMarkConvertor
{
    public enum BookMarkType
    {
        Unknown,
        
        [EnumMember(Value = "url")]
        URL,
        
        [EnumMember(Value = "folder")]
        Folder
    }
}
