/*
 * Registers the main and dialog view model types with the default SimpleIoc container and exposes
 * each one through a property for bindings. GetInstance without a key returns one cached instance
 * per type. Each property therefore returns the same object every time, and a dialog's view model
 * keeps its state between openings.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

namespace VoxelBox.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // Must be set before any property is read, because each property resolves through
            // ServiceLocator.Current, which calls this provider.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<WelcomeViewModel>();
            SimpleIoc.Default.Register<SavePrefabViewModel>();
            SimpleIoc.Default.Register<OBJExporterViewModel>();
            SimpleIoc.Default.Register<AboutViewModel>();
            SimpleIoc.Default.Register<PreferencesViewModel>();
        }
        /// <summary>
        /// The instance is made on its first resolve, so its constructor runs at that point and not
        /// at registration.
        /// </summary>
        public MainViewModel MainVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public WelcomeViewModel WelcomeVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<WelcomeViewModel>();
            }
        }

        public SavePrefabViewModel SavePrefabVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SavePrefabViewModel>();
            }
        }

        public OBJExporterViewModel OBJExVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<OBJExporterViewModel>();
            }
        }

        public AboutViewModel AboutVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AboutViewModel>();
            }
        }

        public PreferencesViewModel PreferencesVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<PreferencesViewModel>();
            }
        }

        public static void Cleanup()
        {
        }
    }
}
