namespace BookMarkSync.Models
{
    /// <summary>
    /// A shortcut preinstalled on Edge's favorites bar: its name, URL and icon file.
    /// </summary>
    public class PreloadIconModel
    {
        public string name { get; set; }
        public string url { get; set; }
        public string icon { get; set; }
    }
}
