/*
 * Shows a form's downloaded HTML file in a web view and moves a FormDocument's data between the
 * page's JavaScript and a JSON file on disk. On load, an existing document's form is opened and
 * then filled from the document; with only form metadata, a new empty document is created instead.
 * Saving has two steps: aa_get_document_data() is run on the page, its formData is stored in the
 * document, and the completion then writes document plus metadata to "<UUID>.json" in the form's
 * save folder. syncPageFromDocument goes the other way and passes the document's data to
 * aa_set_document_data.
 */
using System;
using System.Linq;

using System.IO;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using WebViewFragment = Android.Support.V4.App.Fragment;

namespace SelleDor
{
    public class FormDocumentDisplayer : WebDisplayer
    {
        protected FormFragment form_view_fragment;
        public Documents.FormDocument document = null;

        public JObject formMetaDataToLoad = null;

        /// <summary>
        /// The fragment is only created for an Android UI; with any other AppUI the fragment fields
        /// stay unset.
        /// </summary>
        public FormDocumentDisplayer(AppUI ui) : base(ui)
        {
            if (ui is AppAndroidUI)
            {
                var aui = (AppAndroidUI)ui;
                form_view_fragment = new FormFragment();
                form_view_fragment.AndroidUI = aui;
                form_view_fragment.app_ui = aui;
                form_view_fragment.FormDisplayer = this;
                // Setting both base fields lets WebDisplayer drive this fragment as its web view
                // and as its view.
                web_view_fragment = form_view_fragment;
                view_fragment = form_view_fragment;
            }
        }

        public override void onViewLoaded()
        {
            base.onViewLoaded();

            if (document != null)
            {
                if (document.formMetaData != null)
                {
                    // The page must finish loading before syncPageFromDocument runs, because the
                    // aa_set_document_data function comes from the page.
                    loadFormPage(document.formMetaData, new jobCompletion(() =>
                    {
                        syncPageFromDocument(null);
                    }));
                }
            }
            else if (formMetaDataToLoad != null)
            {
                // A new document gets its own UUID, which becomes its file name when it is saved.
                document = new Documents.FormDocument();
                document.formMetaData = formMetaDataToLoad;
                loadFormPage(formMetaDataToLoad, null);
            }
        }

        // Form Management
        public void loadFormPage(JObject formMetaData, jobCompletion completion)
        {
            // With null metadata or an empty name nothing is loaded and the completion is never
            // called.
            if (formMetaData == null)
            {
                return;
            }
            string name = (string)formMetaData["name"];
            loadFormPage(name, completion);
        }
        public void loadFormPage(string formName, jobCompletion completion)
        {
            if (!String.IsNullOrEmpty(formName))
            {
                var app_state = AppState.Instance;
                var html_path = FormCustodian.Instance.pathToForm(formName);
                string page_url = "file://" + html_path;
                app_state.storeCookies(); //! Do this just in case our javascript doesn't.

                loadURL(page_url, completion);
            }
        }

        //! Document Management
        public void saveDocument()
        {
            // The file is written only after the page data is in the document; if the page returns
            // errors or bad JSON, the completion does not run and nothing is saved.
            syncDocumentFromPage(new jobCompletion(() => { finishSavingDocument(); }));
        }
        public void finishSavingDocument()
        {
            if (document == null)
            {
                return;
            }
            if (document.formMetaData == null)
            {
                return;
            }
            var name = (string)document.formMetaData["name"];
            if (String.IsNullOrEmpty(name))
            {
                return;
            }
            // Same plain file name rule FormCustodian applies to downloaded names: "a/b" gives "b"
            // from GetFileName and is rejected, keeping the file inside the save folder.
            if (name != Path.GetFileName(name) || name == "." || name == "..")
            {
                Console.WriteLine("Invalid form name for saving: '{0}'", name);
                return;
            }
            JObject dataJObject = document.saveToJSON();
            JObject metaDataJObject = new JObject();
            // FormCustodian.getDocumentMetaData later reads this "metaData" object back, replacing
            // formName with the folder name and adding path and timestamps.
            metaDataJObject.Add("DocumentUUID", new JValue(document.UUID.ToString()));

            if (document.formMetaData != null)
            {
                metaDataJObject.Add("formName", new JValue(name));
                var title = (string)document.formMetaData["title"];
                if (!String.IsNullOrEmpty(title))
                {
                    metaDataJObject.Add("formTitle", new JValue(title));
                }

                var description = (string)document.formMetaData["description"];
                if (!String.IsNullOrEmpty(description))
                {
                    metaDataJObject.Add("formDescription", new JValue(description));
                }
            }

            JObject saveJObject = new JObject();
            saveJObject.Add("document", dataJObject);
            saveJObject.Add("metaData", metaDataJObject);

            // Reusing the document's UUID means each save overwrites the same file; the save
            // folder is not created here but when FormCustodian downloads the form.
            var filename = String.Format("{0}.json", document.UUID.ToString());
            using (StreamWriter file = File.CreateText(Path.Combine(AppPaths.userSaveFolder(name), filename)))
            using (JsonTextWriter writer = new JsonTextWriter(file))
            {
                saveJObject.WriteTo(writer);
            }
        }

        //! Callee should invoke ("aa_get_document_data()") on javascript and invoke finishSyncDocumentFromPage with the results
        public void syncDocumentFromPage(jobCompletion completion)
        {
            retrievedJSONDelegate retrieveCompletion = (dataString) =>
            {
                this.finishSyncDocumentFromPage(dataString, completion);
            };
            // The script's returned string is passed to finishSyncDocumentFromPage along with the
            // original completion.
            retrieveJSONString("aa_get_document_data();", retrieveCompletion);
        }
        //! Finishing function to be invoked with data from JS "aa_get_document_data();" with flattened "form_instance_data"
        public void finishSyncDocumentFromPage(string data, jobCompletion completion)
        {
            if (document == null)
            {
                return;
            }
            try
            {
                // Expects an object with either "errors" or a "formData" array; errors win if both
                // are present, and the completion runs only after formData is stored.
                var json = JObject.Parse(data);

                JToken errors = json["errors"];
                JArray formData = json["formData"] as JArray;

                if (errors != null)
                {
                    Console.WriteLine("finishUpdateDocumentFromHTML Retrieval Errors: " + (string)errors);
                }
                else if (formData != null)
                {
                    document.updateFormData(formData);

                    if (completion != null)
                    {
                        completion();
                    }
                }
                else
                {
                    Console.WriteLine("finishUpdateDocumentFromHTML formData Missing");
                }
            }
            catch (Exception err)
            {
                Console.WriteLine("Error reading form element data: '{0}'", err);
            }
        }

        //! Caller should invoke this after loading a document into the form
        public void syncPageFromDocument(jobCompletion completion)
        {
            if (document == null)
            {
                return;
            }

            var completionDelegate = new getJavascriptResultDelegate(

            //! Callee's code in this closure..
                (retVal) =>
                {
                    this.finishSyncPageFromDocument(retVal, completion);
                }
            );
            // With addDoubleQuotes true the JSON becomes a quoted JavaScript string, e.g. {"a":1}
            // is passed as "{\"a\":1}".
            string formDataString = System.Web.HttpUtility.JavaScriptStringEncode(document.getFormDataJSON().ToString(), true);
            this.getJavascriptResult(String.Format("aa_set_document_data({0});", formDataString), completionDelegate);
        }
        //! Finishing function to be invoked itself after invoking syncPageFromDocument
        public void finishSyncPageFromDocument(string retVal, jobCompletion completion)
        {
            // The script's return value is not inspected; only the completion runs.
            if (completion != null)
            {
                completion();
            }
        }
    }
}
