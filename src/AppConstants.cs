using System;

namespace SelleDor
{
    /* List of constants used throughout the app. Server addresses and Login defaults go here. */
    public class AppConstants
    {
        /// <summary>
        /// Instances carry nothing; every member is static.
        /// </summary>
        public AppConstants()
        {

        }

        // the name of the application
        public static String appName = "Cirrus Security";

        // the domain of the cookies stored
        public static String domain = "portal.example";

        // Server path for prod
        public static String productionServerAddress = "https://portal.example/PHP";
        // Server path for the beta site
        public static String betaServerAddress = "https://portal.example/BETA";
        /// <summary>
        /// "alpha" resolves to the same address as "beta". AppState.serverAddress maps server names
        /// onto these fields.
        /// </summary>
        public static String alphaServerAddress = "https://portal.example/BETA";


        // Server path for prod
        public static String drariraServerAddress = "https://forms.example/PHP";
        // Server path for the beta site
        public static String drariraBetaServerAddress = "https://formsbeta.example/BETA";

        public static String localServerAddress = "https://10.0.2.2/BETA";

        // Default user license
        public static String defaultUserLicense = "CR00000A";

        // Default user authcode
        public static String defaultUserAuthcode = "cirrus";

        // Default sub user
        public static String defaultSubUser = "";
    }



}
