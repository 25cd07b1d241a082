/*
 * A bookmark leaf with its address; the converter reads every non-folder node as one.
 */
using Newtonsoft.Json;

namespace BookMarkConvertor
{
    public class BookMarkUrl : BaseBookMarkInfo
    {
        [JsonProperty("url")]
        public string Url { get; set; }

        public override BookMarkType Type
        {
            get { return BookMarkType.URL; }
        }
    }
}
