using RalveZa.UI.Views;
using System;

namespace RalveZa.UI.Helpers
{
    /// <summary>
    /// This class can make sure there is only one SplasView object.
    /// </summary>
    public class SplashSingleton
    {
        private static readonly SplashSingleton instance;
        /// <summary>
        /// Created with the instance, so Splash is set before Instance first returns.
        /// </summary>
        private SplashView _splashView = new SplashView();

        /// <summary>
        /// Initializes static members of the <see cref="SplashSingleton"/> class.
        /// </summary>
        static SplashSingleton()
        {
            // The runtime runs this static constructor once, before the class is first used, so
            // every Instance call returns this object.
            instance = new SplashSingleton("Create");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SplashSingleton"/> class.
        /// </summary>
        private SplashSingleton()
        {
        }

        internal SplashSingleton(String val)
        {
        }

        /// <summary>
        /// Gets the SplashSingleton instance, which is created during static initialization.
        /// </summary>
        public static SplashSingleton Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// gets or sets singleton instance of <see cref="SplashView"/>.
        /// </summary>
        public SplashView Splash
        {
            get
            {
                return _splashView;
            }

            set
            {
                // Any assigned value, including null, replaces the view for all callers.
                _splashView = value;
            }
        }
    }
}
