/*
 * Builds the list for the forms and documents screen from FormCustodian's data. Form metadata by
 * name and saved document metadata are merged into entries, then filtered and sorted before the
 * fragment redraws. Three caches are stacked, each null when stale: _formMetaData, then
 * _availableEntries built from it, then _displayEntries filtered from those. refresh empties all
 * three. onSelectFilter rebuilds only the last, so switching filters does not reread
 * FormCustodian.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Telephony;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json.Linq;

namespace SelleDor
{
    /// <summary>
    /// An entry with only formMeta is a blank form. An entry with docMeta is a saved document, and
    /// its formMeta is null if its form is not in the metadata.
    /// </summary>
    public class FormOrDocEntry
    {
        protected JObject _formMeta;
        protected JObject _docMeta;

        public JObject formMeta { get { return _formMeta; } }
        public JObject docMeta { get { return _docMeta; } }

        public FormOrDocEntry(JObject inFormMeta)
        {
            _formMeta = inFormMeta;
            _docMeta = null;
        }

        public FormOrDocEntry(JObject inFormMeta, JObject inDocMeta)
        {
            _formMeta = inFormMeta;
            _docMeta = inDocMeta;
        }

    }

    public class FormsAndDocsDisplayer : WorkingViewDisplayer, FormsAndDocsDisplaySource
    {
        protected FormsAndDocsFragment forms_and_docs_fragment;

        protected JObject[] metaData;

        /// <summary>
        /// Keyed by form name. Documents find their form through their "formName" value.
        /// </summary>
        protected Dictionary<string, JObject> _formMetaData = null;

        protected List<FormOrDocEntry> _availableEntries = null;

        protected List<FormOrDocEntry> _displayEntries = null;


        public enum FilterMode
        {
            filterAlphabetic,
            filterInProgress
        }

        /// <summary>
        /// Starts as alphabetic. Changing it directly has no effect until updateDisplayEntries
        /// runs.
        /// </summary>
        public FilterMode filterMode;

        public List<FormOrDocEntry> displayEntries { get { return _displayEntries; } }

        public FormsAndDocsDisplayer(AppUI ui) 
        {  
            if (ui is AppAndroidUI)
            {
                AppAndroidUI android_ui = (AppAndroidUI)ui;
                forms_and_docs_fragment = new FormsAndDocsFragment();
                forms_and_docs_fragment.AndroidUI = android_ui;
                forms_and_docs_fragment.displaySource = this;
                forms_and_docs_fragment.displayer = this;
                view_fragment = forms_and_docs_fragment;
            }

            filterMode = FilterMode.filterAlphabetic;
        }

        /// <summary>
        /// Keeps any cached data; only refresh forces a reread.
        /// </summary>
        public override void onViewLoaded()
        {
            base.onViewLoaded();
            updateDownloadSpinner();
            updateDisplayableData();
        }

        public void updateDownloadSpinner()
        {
            // Reads the custodian's current flag each time. The update notifications call this
            // again to keep the spinner in step.
            bool downloading = FormCustodian.Instance.UpdateInProgress;
            forms_and_docs_fragment.showDownloadSpinner(downloading);
        }

        protected void updateFormMetaData()
        {
            // Fetches only when nothing is cached. refreshFormMetaData clears the cache first to
            // force a fetch.
            if (_formMetaData == null)
            {
                _formMetaData = FormCustodian.Instance.getMetaDataIndexedByName();
            }
        }

        public void refreshFormMetaData()
        {
            _formMetaData = null;
            _availableEntries = null;
            _displayEntries = null;
            updateFormMetaData();
        }

        public void refresh()
        {
            updateDownloadSpinner();
            // After this call the metadata is already loaded. In updateDisplayableData,
            // formMetaDataUpdated therefore stays false, and _availableEntries is rebuilt only
            // because it was cleared to null.
            refreshFormMetaData();
            updateDisplayableData();
        }
                    
        protected void updateDisplayableData()
        {
            bool formMetaDataUpdated = false;
            bool availableUpdated = false;

            if (_formMetaData == null)
            {
                updateFormMetaData();
                formMetaDataUpdated = true;
            }

            if ((_availableEntries == null) || formMetaDataUpdated)
            {
                _availableEntries = new List<FormOrDocEntry>();

                foreach (KeyValuePair<string, JObject> kvp in _formMetaData)
                {
                    JObject formMeta = kvp.Value;
                    int isDashBoard = 0;
                    // A value that fails to parse, including a missing one, leaves 0. Only forms
                    // whose is_dashboard parses to 1 are left out.
                    Int32.TryParse((string)formMeta["is_dashboard"], out isDashBoard);
                    if (isDashBoard != 1)
                    {
                        _availableEntries.Add(new FormOrDocEntry(formMeta));
                    }
                }

                List<JObject> documents = FormCustodian.Instance.getDocumentMetaData();
                foreach (JObject docMeta in documents)
                {
                    String formName = (string)docMeta["formName"];
                    JObject formMeta;
                    // TryGetValue leaves formMeta null when the document's form is unknown, and
                    // the document is still listed.
                    _formMetaData.TryGetValue(formName, out formMeta);
                    _availableEntries.Add(new FormOrDocEntry(formMeta, docMeta));
                }

                availableUpdated = true;
            }

            // The display list follows the available list, so any rebuild above also rebuilds it.
            if ((_displayEntries == null) || availableUpdated)
            {
                updateDisplayEntries();
            }
        }

        protected void updateDisplayEntries()
        {
            if (_availableEntries != null)
            {
                switch (filterMode)
                {
                    case FilterMode.filterInProgress:
                        _displayEntries = new List<FormOrDocEntry>();
                        foreach (FormOrDocEntry entry in _availableEntries)
                        {
                            if (entry.docMeta != null)
                            {
                                _displayEntries.Add(entry);
                            }
                        }
                        break;

                    default:
                        // Alphabetic mode keeps every entry; the sort below orders them.
                        _displayEntries = new List<FormOrDocEntry>(_availableEntries);
                        break;
                }

                // Sorts by form title, using "Unknown" when there is no form metadata. On equal
                // titles a blank form comes before its saved documents, and two documents are
                // ordered by formDescription. For a blank "Audit" form and a saved "Audit"
                // document, the blank form is listed first.
                _displayEntries.Sort((FormOrDocEntry x, FormOrDocEntry y) =>
                    {
                        string xTitle = "Unknown";
                        string yTitle = "Unknown";
                        if (x.formMeta != null)
                        {
                            xTitle = (string)x.formMeta["title"];
                        }
                        if (y.formMeta != null)
                        {
                            yTitle = (string)y.formMeta["title"];
                        }
                        int titleCompare = xTitle.CompareTo(yTitle);
                        if (titleCompare != 0)
                        {
                            return titleCompare;
                        }
                        if ((x.docMeta != null) && (y.docMeta == null))
                        {
                            return 1;
                        }
                        if ((y.docMeta != null) && (x.docMeta == null))
                        {
                            return -1;
                        }
                        if ((x.docMeta != null) && (y.docMeta != null))
                        {
                            string xDesc = (string)x.docMeta["formDescription"];
                            string yDesc = (string)y.docMeta["formDescription"];
                            return String.Compare(xDesc, yDesc);
                        }
                        return 0;
                    });
            }
            else
            {
                // With nothing available the list is empty, but the fragment is still refreshed.
                _displayEntries = new List<FormOrDocEntry>();
            }
            forms_and_docs_fragment.refresh();
        }

        public void onSelectFilter()
        {
            if (filterMode == FilterMode.filterInProgress)
            {
                filterMode = FilterMode.filterAlphabetic;
            }
            else
            {
                filterMode = FilterMode.filterInProgress;
            }
            updateDisplayEntries();
        }
    }
}
