/*
 * Builds per-user folder paths under the app's documents folder, read from the current AppState
 * license, sub-user and server name. Each method recomputes the path on every call, so changing
 * the login changes the result at once. An empty sub-user is written as "blank", so every path
 * keeps the same depth.
 */
using System;
using System.IO;

namespace SelleDor
{
    public static class AppPaths
    {
        /// <summary>
        /// Example: doc folder D, license L, sub-user "" and form "F" give D/L/blank/docs/F.
        /// </summary>
        public static String userSaveFolder(String formName)
        {
            AppState app_state = AppState.Instance;
            String doc_folder = AppState.getDocFolder();
            String user_license = app_state.UserLicense;
            String subuser = (app_state.SubUser != "") ? app_state.SubUser : "blank";
            String userSaveFolder = Path.Combine (
                Path.Combine(
                    Path.Combine(doc_folder, user_license),
                    subuser),
                "docs", 
                formName);
            return userSaveFolder;
        }

        /// <summary>
        /// Same as userSaveFolder without the form name: D/L/sub/docs, the parent of every per-form
        /// save folder.
        /// </summary>
        public static String userSaveRootFolder()
        {
            AppState app_state = AppState.Instance;
            String doc_folder = AppState.getDocFolder();
            String user_license = app_state.UserLicense;
            String subuser = (app_state.SubUser != "") ? app_state.SubUser : "blank";
            String userSaveFolder = Path.Combine (
                Path.Combine(
                    Path.Combine(doc_folder, user_license),
                    subuser),
                "docs");
            return userSaveFolder;
        }

        /// <summary>
        /// Forms are kept per server name, so D/L/blank/forms/beta and D/L/blank/forms/production
        /// stay separate.
        /// </summary>
        public static String userFormsFolder()
        {
            AppState app_state = AppState.Instance;
            String doc_folder = AppState.getDocFolder();
            String user_license = app_state.UserLicense;
            String subuser = (app_state.SubUser != "") ? app_state.SubUser : "blank";
            String userFormsFolder = Path.Combine (
                Path.Combine(
                    Path.Combine(doc_folder, user_license),
                    subuser), 
                "forms", 
                app_state.serverName);
            return userFormsFolder;
        }

        /// <summary>
        /// The shared root for the other three paths, D/L/sub, using the three-argument
        /// Path.Combine.
        /// </summary>
        public static String userFolder()
        {
            AppState app_state = AppState.Instance;
            String doc_folder = AppState.getDocFolder();
            String user_license = app_state.UserLicense;
            String subuser = (app_state.SubUser != "") ? app_state.SubUser : "blank";
            String userFolder = Path.Combine (doc_folder, 
                user_license,
                subuser);
            return userFolder;
        }

    }
}
