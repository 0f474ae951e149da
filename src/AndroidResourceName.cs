/*
 * Gives one enum value to each fragment, list, cell, button, radio button and settings control
 * that the screens use, so shared code can name an element without knowing the numeric ids of any
 * particular app's resources.
 */
namespace SelleDor
{
    /// <summary>
    /// The shared screen elements; each app maps them to its own layout and view ids
    /// (AppAndroidActivity.AndroidResourceID).
    /// </summary>
    public enum AndroidResourceName
    {
        /// <summary>
        /// Members take implicit values counting from 0 in declaration order, so inserting or
        /// reordering members changes the number of every member after it.
        /// </summary>
        PresentedViewFrame,
        HomeFragment,
        FormFragment,
        Prompt,
        DocumentButton,
        WebDisp,
        DownloadFormFragment,
        BinderFormFragment,
        ClockInFormFragment,
        GuardTourFragment,
        SelectFormButton,
        FormsAndDocsFragment,
        FormsList,
        FormsListCell,
        CellText,
        CellDescription,
        saveButton,
        tbSettingsbutton,
        tbFormsbutton,
        SettingsFragment,
        copyrightText,
        versionText,
        selectServerGroup,
        productionServerRadio,
        betaServerRadio,
        alphaServerRadio,
        fcsServerRadio,
        fcsBetaServerRadio,
        localServerRadio,
        SettingsAccountFragment,
        SettingsServerFragment,
        settingsAccountBtn,
        settingsServerBtn,
        settingsDebuggingBtn,
        settingsPane,
        settingsLicense,
        settingsUserName,
        settingsPassword,
        settingsLogInBtn,
        formExitButton,
        filterButton,
        formsProgressBar,
        hrCommanderBtn
    }
}
