/*
 * Creates a WPF Application inside the host process on first use and merges three
 * Valradex.Enterprise resource dictionaries into it, so WPF windows can find their styles.
 * Explicit shutdown mode keeps it alive when dialogs close, so Shutdown has to be called to end
 * it.
 */
using System;
using System.Windows;

namespace PrivaVan
{
    internal static class WpfCompatibility
    {
        public static void EnsureApplicationResources()
        {
            // The null check makes repeated calls no-ops once the application exists.
            if (Application.Current == null)
            {
                // create the Application object
                new Application();

                // merge in your application resources
                Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(new Uri("Valradex.Enterprise;component/Resources/Styles.xaml", UriKind.Relative)) as ResourceDictionary);
                Application.Current.Resources.MergedDictionaries.Add(
                    Application.LoadComponent(new Uri("Valradex.Enterprise;component/Resources/DataTemplates.xaml", UriKind.Relative)) as ResourceDictionary);
                Application.Current.Resources.MergedDictionaries.Add(
                    Application.LoadComponent(new Uri("Valradex.Enterprise;component/Resources/ButtonStyles.xaml", UriKind.Relative)) as ResourceDictionary);

                // don't shutdown when the dialog closes
                Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            }
        }


        /// <summary>
        /// Application.Current is null unless EnsureApplicationResources ran first, so calling this
        /// earlier throws.
        /// </summary>
        public static void Shutdown()
        {
            Application.Current.Shutdown();
        }
    }
}
