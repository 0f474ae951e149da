using System;
using System.IO;
using System.Net;

using System.Linq;

using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SelleDor
{
    /* Sealed class that provides singleton methods to retrieve and update forms from the server
     */
    public sealed class FormCustodian {
        /// <summary>
        /// Created once when the type initialises; every caller shares this state.
        /// </summary>
        private static readonly FormCustodian instance = new FormCustodian();
        DateTime lastFormUpdate = DateTime.MinValue;

        /// <summary>
        /// Set only while a network update is running; every exit after it is set clears it again.
        /// </summary>
        bool updateInProgress;
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private FormCustodian()
        {
        }

        public static FormCustodian Instance {
            get {
                return instance;
            }
        }
        public bool UpdateInProgress {
            get {
                return updateInProgress;
            }
        }
        //! Metadata management.
        public async void updateAvailableForms()
        {
            Console.WriteLine("[DBG] Updating available forms.");
            var state = AppState.Instance;
            state.storeCookies();

            if (AppState.haveNetworkConnection() == false)
            {
                return; //! Without a network all we can do is use the already downloaded data.
            }
            // Read before metaData.json is overwritten so that each form's "lastUsed" can be
            // carried over.
            var oldMetaData = getMetaDataIndexedByName();

            updateInProgress = true;
            AppUI.Instance.onFormsUpdateStarted();
            
            Uri formsUri = new Uri(state.serverPath("enumerate_forms.php"));
            string formsDest = Path.Combine(AppPaths.userFormsFolder(), "metaData.json");
            string oldFormsText = File.Exists(formsDest) ? File.ReadAllText(formsDest) : null;

            Downloader dl = new Downloader();

            // The new metadata list replaces the old file before it is known to parse; if parsing
            // fails, the old list is written back.
            if (await dl.downloadFileAsync(formsUri, formsDest) == true)
            {
                var parsedForms = getMetaData();
                if (parsedForms == null)
                {
                    if (oldFormsText != null)
                    {
                        File.WriteAllText(formsDest, oldFormsText);
                    }
                    formUpdateFailureCleanup();
                    return;
                }

                var formNamesToHTMLDownload = new Dictionary<string, JObject>(parsedForms.Count);
                var needsDelete = new List<string>();
                try {
                    foreach (JObject formMeta in parsedForms)
                    {
                        string name = (string)formMeta["name"];
                        // A missing or repeated name is skipped; the first form with a name is kept.
                        if (!string.IsNullOrEmpty(name) && isPlainFileName(name) && !formNamesToHTMLDownload.ContainsKey(name))
                        {
                            formNamesToHTMLDownload.Add(name, formMeta);
                            if (oldMetaData.ContainsKey(name) == true)
                            {
                                JProperty property = oldMetaData[name].Property("lastUsed");
                                if (property != null)
                                {
                                    JToken value = property.Value;
                                    formMeta["lastUsed"] = value;
                                }
                            }
                        }
                    }
                }
                catch (Exception e) {
                    Console.WriteLine("Error updating form metadata: '{0}'", e);
                    formUpdateFailureCleanup();
                    return;
                }
                //! Save the list with the carried-over "lastUsed" values.
                File.WriteAllText(formsDest, parsedForms.ToString());

                //! See which forms don't need to be downloaded
                var filepaths = Directory.EnumerateFiles(AppPaths.userFormsFolder(), "*.htm?", SearchOption.TopDirectoryOnly);
                foreach (string filepath in filepaths)
                {
                    //! Retain form and do not re-download it if it is complete and up to date..
                    var formName = Path.GetFileNameWithoutExtension(filepath);
                    // Whole seconds since 1970 in UTC, to compare with the server's
                    // "html_timestamp".
                    var localTimestamp = ConvertToTimestamp(File.GetLastWriteTimeUtc(filepath));

                    if (formNamesToHTMLDownload.ContainsKey(formName) == true)
                    {
                        //! The form exists. Check its timestamp to see if we should update it now
                        var formMeta = formNamesToHTMLDownload[formName];

                        // A missing server timestamp counts as 0, so any existing local file is
                        // kept.
                        double serverTimeStamp = 0;
                        if (formMeta.Property("html_timestamp") != null)
                        {
                            serverTimeStamp = (double)formMeta["html_timestamp"];
                        }

                        // Equal timestamps still download again; only a strictly newer local file
                        // is kept.
                        if (localTimestamp > serverTimeStamp)
                        {
                            // remove it, it's already updated
                            formNamesToHTMLDownload.Remove(formName);
                        }
                    }
                    else
                    {
                        //! This form no longer exists on the server.
                        needsDelete.Add(formName);
                    }
                }

                Console.WriteLine("[DBG] Needs Download: {0} Needs Delete: {1}", formNamesToHTMLDownload.Count, needsDelete.Count);

                //! Download the HTML of the remaining forms.
                foreach (KeyValuePair<string, JObject> entry in formNamesToHTMLDownload)
                {
                    var formName = entry.Key;
                    var form_downloaded_csv_name = System.Net.WebUtility.UrlEncode((string)entry.Value["filename"]);

                    var task_param = new Dictionary<string, string>();
                    task_param.Add("local_csv_filename", form_downloaded_csv_name);

                    Uri uri = new Uri(state.serverPath("form.php", task_param));
                    var dest = pathToForm(formName);

                    //! Download the HTML Template
                    if (await dl.downloadFileAsync(uri, dest) == true)
                    {
                        Console.WriteLine("[DBG] Downloaded: {0}", dest);
                    }
                    else
                    {
                        Console.WriteLine("[DBG] Download failed for: {0}", dest);
                    }
                    
                    //! And then set up its user save data Folder..
                    var saveFolderPath = AppPaths.userSaveFolder(formName);
                    try {
                        Directory.CreateDirectory(saveFolderPath);
                    }
                    catch (Exception e) {
                        Console.WriteLine("Exception creating docs directory for '{0}': '{1}'", formName, e);
                    }
                }
                //! Delete the HTML (and data) folder of removed forms that have no saved documents.
                foreach (string item in needsDelete)
                {
                    // Forms with saved documents keep their HTML so those documents can still be
                    // opened.
                    if (this.formHasDocuments(item) == false)
                    {
                        string filepath = pathToForm(item);
                        string dataPath = AppPaths.userSaveFolder(item);

                        Console.WriteLine("[DBG] Deleting: {0}", filepath);

                        try {
                            File.Delete(filepath);
                        }
                        catch (Exception e) {
                            Console.WriteLine("Exception deleting form file: '{0}'", e);
                        }
                        try {
                            // Directory.Delete without recursion fails on a non-empty folder;
                            // formHasDocuments above is meant to ensure it is empty.
                            Directory.Delete(dataPath);
                        }
                        catch (Exception e) {
                            Console.WriteLine("Exception deleting document folder: '{0}'", e);
                        }
                    }
                }

                updateInProgress = false;
                // Local time, matching the comparison in formUpdateCheck.
                lastFormUpdate = DateTime.Now;
                Console.WriteLine("[DBG] Forms update completed.");
                AppUI.Instance.onFormMetadataUpdated();
            }
            else
            {
                formUpdateFailureCleanup();
            }
        }

        //! A form name must be a single file name so that its files stay inside the forms and save folders.
        private static bool isPlainFileName(string name)
        {
            return name == Path.GetFileName(name) && name != "." && name != "..";
        }

        protected void formUpdateFailureCleanup() {
            updateInProgress = false;
            AppUI.Instance.onFormsUpdateFailed();
        }

        // Updates if the last update is more than two hours old
        public void formUpdateCheck()
        {
            // Example: last update at 10:00 means no update until after 12:00; MinValue always
            // triggers one.
            if (lastFormUpdate.AddHours(2).CompareTo(DateTime.Now) < 0)
            {
                this.updateAvailableForms();
            }
        }

        // Updates regardless
        public void refreshForms()
        {
            lastFormUpdate = DateTime.MinValue;
            updateAvailableForms();
        }

        public string pathToForm(string formName)
        {
            var form_local_csv_filename = String.Format("{0}.html", formName);
            string dest = Path.Combine(AppPaths.userFormsFolder(), form_local_csv_filename);

            return dest;
        }

        public bool formHasDocuments(string formName)
        {
            var saveFolderPath = AppPaths.userSaveFolder(formName);
            // A missing save folder holds no documents.
            return Directory.Exists(saveFolderPath) && Directory.GetFiles(saveFolderPath).Length > 0;
        }

        public JArray getMetaData()
        {
            var formsFolderPath = AppPaths.userFormsFolder();
            var filepath = Path.Combine(formsFolderPath, "metaData.json");
            if (File.Exists(filepath) == false)
            {
                return null;
            }
            JArray metaData;
            try {
                metaData = JArray.Parse(File.ReadAllText(filepath));
            }
            catch (Exception e) {
                Console.WriteLine("Error reading form metadata: '{0}'", e);
                return null;
            }
            return metaData;
        }

        public Dictionary<string, JObject> getMetaDataIndexedByName()
        {
            JArray allMetaData = getMetaData();
            if (allMetaData == null) {
                return new Dictionary<string, JObject>();
            }
            var namedObjects = new Dictionary<string, JObject>(allMetaData.Count);

            foreach (JObject formMeta in allMetaData) {
                string name = (string)formMeta["name"];
                // A missing or repeated name is skipped; the first form with a name is kept.
                if (!string.IsNullOrEmpty(name) && !namedObjects.ContainsKey(name))
                {
                    namedObjects.Add(name, formMeta);
                }
            }
            return namedObjects;
        }

        public Dictionary<string, JObject> getMetaDataIndexedByTitle()
        {
            JArray allMetaData = getMetaData();

            if (allMetaData == null) {
                return new Dictionary<string, JObject>();
            }
            var titledObjects = new Dictionary<string, JObject>(allMetaData.Count);

            foreach (JObject formMeta in allMetaData) {
                string title = (string)formMeta["title"];
                // Same for titles: only the first form with a title is kept.
                if (!string.IsNullOrEmpty(title) && !titledObjects.ContainsKey(title))
                {
                    titledObjects.Add(title, formMeta);
                }
            }
            return titledObjects;
        }

        public JObject[] getMetaDataSortedByTitle()
        {
            var indexedData = this.getMetaDataIndexedByTitle();

            int capacity = indexedData.Count;
            if (capacity == 0)
            {
                return new JObject[0];
            }
            var sortedTitles = new string[capacity];
            var sortedData = new JObject[capacity];

            int index = 0;
            foreach (KeyValuePair<string, JObject> entry in indexedData) {
                sortedTitles[index] = entry.Key;
                index++;
            }
            // Ordinal-insensitive culture sort of titles; forms without a title are left out.
            Array.Sort(sortedTitles);

            for (int i = 0; i < capacity; ++i ) {
                sortedData[i] = indexedData[sortedTitles[i]];
            }
            return sortedData;
        }

        public JObject getFormMetaData(string formName)
        {
            var formMetaDataList = this.getMetaData();
            if (formMetaDataList != null)
            {
                foreach (JObject formMeta in formMetaDataList)
                {
                    string name = (string)formMeta["name"];
                    // Names match ignoring case, unlike the case-sensitive dictionaries above.
                    if (string.Equals(name, formName, StringComparison.OrdinalIgnoreCase))
                    {
                        return formMeta;
                    }
                }
            }

            return null;
        }
        // Document Metadata management
        public List<JObject> getDocumentMetaData() {

            var allMetaData = new List<JObject>();

            var savePath = AppPaths.userSaveRootFolder();

            try {
                if (!Directory.Exists(savePath))
                {
                    Directory.CreateDirectory(savePath);
                }
            }
            catch (Exception e) {
                Console.WriteLine("Exception creating documents folder '{0}': '{1}", savePath, e);
            }

            // Searches every form's save folder; an unreadable file is left out of the listing.
            foreach (string filepath in Directory.EnumerateFiles(savePath, "*.json", SearchOption.AllDirectories)) {
                try {
                    var document = JObject.Parse(File.ReadAllText(filepath));
                    var data = document["metaData"] as JObject;

                    if (data != null) {
                        var meta = new JObject (data);

                        // The folder holding the file is the form name.
                        var formName = Path.GetFileName(Path.GetDirectoryName(filepath));

                        //! Re-assert the form name from the folder in case the stored metadata is outdated.
                        meta.Remove("formName");
                        meta.Add("formName", new JValue(formName));

                        //! Add the path to the meta data. This allows us to get the file path from a selection in the document list.
                        meta.Add("path", new JValue(filepath));
                        //! Get the last write date/time.
                        DateTime lastTouch = File.GetLastWriteTimeUtc(filepath);
                        //! Convert it to a UNIX timestamp
                        var timestamp = ConvertToTimestamp(lastTouch);
                        //! And add it into the meta data
                        meta.Add("timestamp", new JValue(timestamp));

                        //! Convert the universal time into a local time
                        var localTouch = lastTouch.ToLocalTime();
                        //! Get the local date and local time as separate strings
                        var localDate = localTouch.ToString("MM/dd/yyyy");
                        // "t" is the culture's short time pattern, while the date always uses a
                        // fixed US order.
                        var localTime = localTouch.ToString("t");
                        //! Add these values to the meta data
                        meta.Add("sdate", new JValue(localDate));
                        meta.Add("stime", new JValue(localTime));

                        allMetaData.Add(meta);
                    }
                }
                catch (Exception e) {
                    Console.WriteLine("Error reading document file {0}: '{1}'", filepath, e);
                }
            }
            return allMetaData;
        }
        /// <summary>
        /// Truncates toward zero; example: 1970-01-01 00:01:30.9 UTC gives 90.
        /// </summary>
        static long ConvertToTimestamp(DateTime value)
        {
            return (long)(value - Epoch).TotalSeconds;
        }
    }
}
