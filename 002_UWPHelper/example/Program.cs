using System;
using UWPHelper;

namespace UWPHelperExample
{
    /// <summary>
    /// Plays the setup front end that hosts UWPHelper: asks the helper what a sign-in asks, in
    /// that order, prints each answer, and ends in the silent first sign-in.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            CommonSetting setting = new CommonSetting();
            Constant constant = UWPInterface.GetInstance().constant;

            bool isRegRun = setting.IsAppStartFromRegRun();
            Console.WriteLine("IsAppStartFromRegRun: {0}", isRegRun);
            Console.WriteLine("IsUIMode: {0}", setting.IsUIMode());
            Console.WriteLine("GetCurrentOobeMode: {0}", setting.GetCurrentOobeMode());
            Console.WriteLine("GetUserCustomFilePath: {0}", setting.GetUserCustomFilePath());
            Console.WriteLine("isMacfeeChecked: {0}", setting.isMacfeeChecked());
            Console.WriteLine("IsTabletMode: {0}", setting.IsTabletMode());
            Console.WriteLine("ShowCheckbox: {0}", setting.ShowCheckbox());
            setting.ShowForeground();
            setting.UpdateUI(constant.categoryName, (title, xml) => Console.WriteLine("UpdateUI {0}: {1}", title, xml));
            Console.WriteLine("IsAllAppConfigured: {0}", setting.IsAllAppConfigured(constant.categoryName));

            // The second pass only shows the results of the silent run.
            if (Array.IndexOf(args, constant.SecondCmdLine) >= 0)
            {
                return;
            }
            // A start from the registry's Run key is a manual run of the first sign-in.
            setting.FirstSigninProcess(isRegRun);
        }
    }
}
