using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BookMarkConvertor
{
    /// <summary>
    /// A folder. Its dates are Chromium times in the file: microseconds since 1601-01-01 UTC, as
    /// strings, that is a Windows file time in units ten times longer.
    /// </summary>
    public class BookMarkDirectory : BaseBookMarkInfo
    {
        [JsonProperty("children")]
        public List<BaseBookMarkInfo> Children { get; set; } = new List<BaseBookMarkInfo>();

        [JsonProperty("date_added", NullValueHandling = NullValueHandling.Ignore)]
        private string dateAdded;

        [JsonProperty("date_modified", NullValueHandling = NullValueHandling.Ignore)]
        private string dateModified;

        [JsonIgnore]
        public DateTime DateAdded
        {
            get { return FromChromiumTime(dateAdded); }
            set { dateAdded = ToChromiumTime(value); }
        }

        [JsonIgnore]
        public DateTime DateModified
        {
            get { return FromChromiumTime(dateModified); }
            set { dateModified = ToChromiumTime(value); }
        }

        private static DateTime FromChromiumTime(string time)
        {
            return DateTime.FromFileTimeUtc(long.Parse(time) * 10);
        }

        private static string ToChromiumTime(DateTime time)
        {
            return (time.ToFileTimeUtc() / 10).ToString();
        }

        public override BookMarkType Type
        {
            get { return BookMarkType.Folder; }
        }
    }
}
