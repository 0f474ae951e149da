/*
 * Coordinates which screen is showing. AppUI lazily creates one displayer per screen, reuses it on
 * later visits, and passes it to ShowWorkingView; the Android subclass turns that call into a
 * fragment swap. AppUI records the current displayer so that background events, such as form-list
 * updates, only touch the screen in view. It also keeps the isFormDocuments flag, which the web
 * view client and web fragment consult to block page reloads while a form is open. The static
 * Instance points at the most recently constructed AppUI.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Newtonsoft.Json;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using System.IO;
using Path = System.IO.Path;
using ModernHttpClient;
using System.Net.Http;
using Android.Content.Res;
using Android.Support.V4.App;
using Android.Support.Design.Widget;
using Android.Graphics;
using Android.Webkit;

namespace SelleDor
{
    public abstract class AppUI
    {
        /// <summary>
        /// The platform subclass supplies the alert. okCompletion runs when the user dismisses the
        /// alert with OK.
        /// </summary>
        public abstract void showSimpleAlert( string title, string message, jobCompletion okCompletion );
        /// <summary>
        /// Set by every constructor call, so a second AppUI replaces the first as the one fragments
        /// pick up in OnAttach.
        /// </summary>
        private static AppUI instance;
        private HomeViewDisplayer homeView;
        private FormDocumentDisplayer formView;
        private DownloadFormDisplayer dlFormView;
        private FormsAndDocsDisplayer formsAndDocsView;
        private SelleDor.Settings.SettingsDisplayer settingsView;
        private SelleDor.UI.BinderFormDisplayer binderView;
        private SelleDor.UI.ClockInFormDisplayer clockInView;
        private SelleDor.UI.AssignmentFormDisplayer assignmentView;
        private SelleDor.UI.VisitorSignInFormDisplayer visitorSigninView;
        private SelleDor.UI.GuardTourDisplayer guardTourView;
        /// <summary>
        /// True only while a form document screen is showing; each Show method sets or clears it.
        /// WebFragmentWebViewClient stops navigation while it is true and attachments are pending.
        /// </summary>
        public bool isFormDocuments;

        public static AppUI Instance 
        {
            get { return instance; }
        }

        /// <summary>
        /// Compared by reference with formsAndDocsView to decide whether update notifications
        /// should redraw that view.
        /// </summary>
        private WorkingViewDisplayer currentDisplayer = null;

        public AppUI()
        {
            homeView = null;
            formView = null;
            dlFormView = null;
            formsAndDocsView = null;
            settingsView = null;
            binderView = null;
            clockInView = null;
            assignmentView = null;
            visitorSigninView = null;
            guardTourView = null;

            currentDisplayer = null;
            isFormDocuments = false;

            instance = this;
        }

        /// <summary>
        /// The base version only records the displayer. AppAndroidUI overrides it to also hide the
        /// keyboard and swap the fragment.
        /// </summary>
        public virtual void ShowWorkingView(WorkingViewDisplayer view)
        {
            currentDisplayer = view;
        }

        public void ShowHomeView()
        {
            if (homeView == null)
            {
                homeView = new HomeViewDisplayer(this);
            }
            isFormDocuments = false; //This is set so storeFormData is not called accidentally!
            ShowWorkingView(homeView);
        }

        public void ShowBinderView()
        {
            if (binderView == null)
            {
                binderView = new SelleDor.UI.BinderFormDisplayer(this);
            }
            isFormDocuments = false; //This is set so storeFormData is not called accidentally!
            ShowWorkingView(binderView);
        }

        public void ShowClockIn()
        {
            AppState state = AppState.Instance;
            Console.WriteLine("AppState.Instance.LoginMode");
            Console.WriteLine(state.LoginMode);
            isFormDocuments = false;
            // Here we restrict visibility, since HR users don't have a clockin on the web side,
            // if this is off, then when HR logs in, the clock in crashes since the 
            // web server does not complete the request
            if (Object.Equals(state.LoginMode, "Employee"))
            { 
                if (clockInView == null)
                {
                    clockInView = new SelleDor.UI.ClockInFormDisplayer(this);
                }
                ShowWorkingView(clockInView);
            }
            else
            {
                Console.WriteLine("HR Commander ignored you cause you ain't no employee!");
            }
        }



        public void ShowGuardTour()
        {
            AppState state = AppState.Instance;
            Console.WriteLine("AppState.Instance.LoginMode");
            Console.WriteLine(state.LoginMode);

            // Object.Equals copes with a null LoginMode, which is refused like any other
            // non-employee mode. Unlike ShowClockIn, isFormDocuments is left untouched when the
            // request is refused.
            if (Object.Equals(state.LoginMode, "Employee"))
            { 
                if (guardTourView == null)
                {
                    guardTourView = new SelleDor.UI.GuardTourDisplayer(this);
                }
                isFormDocuments = false;
                ShowWorkingView(guardTourView);
            }
            else
            {
                Console.WriteLine("HR Commander ignored you cause you aren't an employee!");
            }
        }

        public void ShowAssignmentsView()
        {
            if (assignmentView == null)
            {
                assignmentView = new SelleDor.UI.AssignmentFormDisplayer(this);
            }
            isFormDocuments = false;
            ShowWorkingView(assignmentView);
        }

        public void ShowVisitorSignin()
        {
            if (visitorSigninView == null)
            {
                visitorSigninView = new SelleDor.UI.VisitorSignInFormDisplayer(this);
            }
            isFormDocuments = false;
            ShowWorkingView(visitorSigninView);
        }

        public void ShowFormsAndDocumentsView()
        {
            isFormDocuments = false; //This is set so storeFormData is not called accidentally!
            AppState state = AppState.Instance;
            // When a login check is due, nothing is shown yet. The login is started, and this
            // method runs again from the success callback, where the same check decides once more.
            if (state.LoginCheckNeeded)
            {
                state.login(    delegate()
                                {
                                    this.ShowFormsAndDocumentsView();
                                },
                                null );
            }
            else
            {
                if (formsAndDocsView == null)
                {
                    formsAndDocsView = new FormsAndDocsDisplayer(this);
                }
                isFormDocuments = false;

                ShowWorkingView(formsAndDocsView);

                // refresh rereads form metadata from FormCustodian on every visit, not only the
                // first.
                formsAndDocsView.refresh();
            }
        }

        public void onShowDocument()
        {
            // Reopens the form view with whatever document or metadata it last held.
            if (formView == null)
            {
                formView = new FormDocumentDisplayer(this);
            }
            Console.WriteLine("onShowDocument: ");
            isFormDocuments = true;

            ShowWorkingView(formView);
        }

        public void onNewFormDocument(JObject formInfo)
        {
            if (formInfo == null)
            {
                return;
            }

            if (formView == null)
            {
                formView = new FormDocumentDisplayer(this);
            }
            // Metadata and document are mutually exclusive. A new form clears any previous
            // document, and openFormDocument does the reverse.
            formView.formMetaDataToLoad = formInfo;
            formView.document = null;
            isFormDocuments = true;

            ShowWorkingView(formView);
        }

        private void openFormDocument(SelleDor.Documents.FormDocument doc)
        {
            if (doc == null)
            {
                return;
            }

            if (formView == null)
            {
                formView = new FormDocumentDisplayer(this);
            }
            formView.document = doc;
            formView.formMetaDataToLoad = null;
            isFormDocuments = true;

            ShowWorkingView(formView);
        }

        /// <summary>
        /// Finds the saved JSON file in one of two ways and opens its "document" object as a
        /// FormDocument.
        /// </summary>
        public void onOpenFormDocument(JObject docMeta)
        {
            string formSavePath = null;
            String formSPath = (string)docMeta["path"];
            string formName;
            string fileName;
            if (!String.IsNullOrEmpty(formSPath))
            {
                formSavePath = formSPath;
                // The form name is the saved file's parent folder. For ".../Inspection/1234.json"
                // it is "Inspection".
                formName = Path.GetFileName(Path.GetDirectoryName(formSavePath));
            }
            else
            {
                formName = (string)docMeta["formName"];
                string docUUID = (string)docMeta["DocumentUUID"];
                if (!String.IsNullOrEmpty(formName) && !String.IsNullOrEmpty(docUUID))
                {
                    fileName = String.Format("{0}.json", docUUID);
                    // Without a path, the file location is rebuilt as
                    // userSaveFolder(formName)/<DocumentUUID>.json. If either value is missing,
                    // formSavePath stays null.
                    formSavePath = Path.Combine(AppPaths.userSaveFolder(formName), fileName);
                }
            }
            if (formSavePath == null)
            {
                showError("Unable to open document. Could not locate document file.");
                return;
            }

            String jsonString = File.ReadAllText(formSavePath);
            JObject jsonDoc = JObject.Parse(jsonString);
            JObject jDocument = jsonDoc["document"] as JObject;
            // If the file has no "document" object, nothing is opened and no error is shown.
            if (jDocument != null)
            {
                // JObject.Add throws when the property already exists, so the old value is removed
                // first. The stored formName is replaced by the one derived above.
                jDocument.Remove("formName");
                jDocument.Add("formName", new JValue(formName));
                isFormDocuments = true;
                var doc = new SelleDor.Documents.FormDocument(jDocument);
                openFormDocument(doc);
            }
        }

        public void onDownloadForm()
        {
            if (dlFormView == null)
            {
                dlFormView = new DownloadFormDisplayer(this);
            }
            ShowWorkingView(dlFormView);
        }

        /// <summary>
        /// Asks FormCustodian to refresh the form list without changing screens.
        /// </summary>
        public void onDownloadForms()
        {
            FormCustodian.Instance.updateAvailableForms();
        }

        public void onSelectForm()
        {
            Console.WriteLine("onselectForm");

            isFormDocuments = true;
            ShowFormsAndDocumentsView();
        }

        public void onSettings()
        {
            if (settingsView == null)
            {
                settingsView = new SelleDor.Settings.SettingsDisplayer(this);
            }
            isFormDocuments = false;
            ShowWorkingView(settingsView);
        }

        public void onServer()
        {
            if (settingsView == null)
            {
                settingsView = new SelleDor.Settings.SettingsDisplayer(this);
            }
            // Creates the settings displayer if needed but does not show it. The request goes
            // straight to its fragment.
            SelleDor.Settings.SettingsFragment sf = settingsView.GiveSettingsFragment();
            sf.onServer();
        }


        /// <summary>
        /// Does nothing if no form screen has been created yet.
        /// </summary>
        public void onSaveDocument()
        {
            if (formView != null)
            {
                formView.saveDocument();
            }
        }

        /// <summary>
        /// These three notifications are ignored unless the forms list is the screen in view, so a
        /// hidden list is not redrawn. The list refreshes itself when it is next shown.
        /// </summary>
        public void onFormMetadataUpdated()
        {
            if (formsAndDocsView != null && currentDisplayer == formsAndDocsView)
            {
                formsAndDocsView.refresh();
            }
        }

        public void onFormsUpdateStarted()
        {
            if (formsAndDocsView != null && currentDisplayer == formsAndDocsView)
            {
                formsAndDocsView.updateDownloadSpinner();
            }
        }

        public void onFormsUpdateFailed()
        {
            if (formsAndDocsView != null && currentDisplayer == formsAndDocsView)
            {
                formsAndDocsView.updateDownloadSpinner();
            }
        }

        /// <summary>
        /// Only logs the message; nothing is shown to the user.
        /// </summary>
        public void showError(string message)
        {
            System.Console.WriteLine(message);
        }

        public void uploadImage(Android.Net.Uri uri)
        {
            // The image belongs to the page on screen, which need not be a form.
            (currentDisplayer as WebDisplayer)?.uploadImage(uri);
        }
    }


    /// <summary>
    /// Holds a HomeFragment for the home screen. When the UI is not an AppAndroidUI, no fragment is
    /// made and Fragment stays null.
    /// </summary>
    public class HomeViewDisplayer : WorkingViewDisplayer
    {
        protected HomeFragment home_fragment;

        public HomeViewDisplayer(AppUI ui) 
        {  
            if (ui is AppAndroidUI)
            {
                AppAndroidUI android_ui = (AppAndroidUI)ui;
                home_fragment = new HomeFragment();
                home_fragment.AndroidUI = android_ui;
                view_fragment = home_fragment;
            }
        }
    }
}
