using System.IO;
using System.Runtime.InteropServices;

namespace UWPHelper.Tests
{
    /// <summary>
    /// The files a sign-in reads, made in a folder that serves as HOME and working directory.
    /// </summary>
    public static class TestFiles
    {
        [DllImport("libc")]
        private static extern int symlink(string target, string linkPath);

        /// <summary>
        /// Writes the OOBE user choices at SysOOBEFilePath (a literal name in the folder), with the
        /// two checkboxes' values; a null value leaves the file out, and "" writes a file that is
        /// no XML.
        /// </summary>
        public static void WriteOobeFile(string folder, string checkbox1, string checkbox2 = "FALSE")
        {
            string path = Path.Combine(folder, UWPInterface.GetInstance().constant.SysOOBEFilePath);
            File.Delete(path);
            if (checkbox1 == "")
            {
                File.WriteAllText(path, "not xml");
            }
            else if (checkbox1 != null)
            {
                File.WriteAllText(path, string.Format("<OOBE><OEMDATA><CHECKBOX1><LABEL>Silent</LABEL><VALUE>{0}</VALUE></CHECKBOX1>"
                    + "<CHECKBOX2><LABEL>Security</LABEL><VALUE>{1}</VALUE></CHECKBOX2></OEMDATA></OOBE>", checkbox1, checkbox2));
            }
        }

        /// <summary>
        /// The copy in Documents is written as "HOME\UserChoices.xml", which on Linux is one name
        /// beside HOME, while XDocument.Load takes that name as a URI and reads HOME/UserChoices.xml.
        /// A link from the second to the first makes them one file, as they are on Windows.
        /// </summary>
        public static void LinkDocumentsCopy(string home)
        {
            string link = Path.Combine(home, UWPInterface.GetInstance().constant.UserChoicesFilename);
            File.Delete(link);
            symlink(home + "\\" + UWPInterface.GetInstance().constant.UserChoicesFilename, link);
        }
    }
}
