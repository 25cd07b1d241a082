/*
 * Static registry of presenters keyed by string. Register initializes a presenter when it is
 * added, and Unregister cleans it up before removing it.
 */
using System.Collections.Generic;
using System.Windows;

namespace BookMarkSync.PresenterFramework
{
    public class PresenterLocator
    {
        static readonly IDictionary<string, IPresenter> Container = new Dictionary<string, IPresenter>();

        public static void Register(string key, IPresenter presenter)
        {
            // A duplicate key is ignored, and that presenter is never initialized.
            if (!Container.ContainsKey(key))
            {
                presenter.Initialize();
                Container.Add(key, presenter);
            }
        }

        public static void Unregister(string key)
        {
            if (Container.ContainsKey(key))
            {
                Container[key].CleanUp();
                Container.Remove(key);
            }
        }
    
        public static IPresenter Get(string key)
        {
            if (Container.ContainsKey(key))
                return Container[key];

            // A missing key returns null instead of throwing.
            return null;
        }

        public static bool IsExist(string key)
        {
            if (Container.ContainsKey(key))
                return true;

            return false;
        }
    }
}
