/*
 * Lists forms and saved documents, feeding a FormsListAdapter from a FormsAndDocsDisplaySource.
 * The source can arrive before or after the view exists: the setter pushes it to an adapter that
 * already exists, and OnCreateView applies one set earlier. A tap opens a saved document or starts
 * a new one from a form. The displayer is told when the fragment starts, and showDownloadSpinner
 * toggles the progress bar.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;

using Android.Support.V7.App;

namespace SelleDor
{
    public class FormsAndDocsFragment : WorkingViewFragment
    {
        protected ListView formsListView = null;
        public WorkingViewDisplayer displayer {
            // Write-only; read back in OnStart to report that the view is loaded.
            set { _displayer = value; }
        }
        protected FormsAndDocsDisplaySource _displaySource = null;
        /// <summary>
        /// Before OnCreateView the adapter is null, so the value is only stored and is applied when
        /// the adapter is built.
        /// </summary>
        public FormsAndDocsDisplaySource displaySource {
            set {
                _displaySource = value;
                if (formsListAdapter != null) {
                    formsListAdapter.displaySource = _displaySource;
                    formsListAdapter.NotifyDataSetChanged ();
                }
            }
        }
        protected WorkingViewDisplayer _displayer = null;
        protected ProgressBar downloadSpinner;
        protected FormsListAdapter formsListAdapter = null;

        public override void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate (android_ui.AndroidResourceID(AndroidResourceName.FormsAndDocsFragment), container, false);

            formsListView = view.FindViewById<ListView>(android_ui.AndroidResourceID(AndroidResourceName.FormsList));
            downloadSpinner = view.FindViewById<ProgressBar>(android_ui.AndroidResourceID(AndroidResourceName.formsProgressBar));

            // A fresh adapter is made per view creation, so a recreated view loses nothing as long
            // as _displaySource is still set.
            formsListAdapter = new FormsListAdapter(android_ui.activity, android_ui);

            if (_displaySource != null) {
                formsListAdapter.displaySource = _displaySource;
                formsListAdapter.NotifyDataSetChanged ();
            }
            formsListView.Adapter = formsListAdapter;
            formsListView.ItemClick += formsListItemClick;

            Button filterButton = view.FindViewById<Button>(android_ui.AndroidResourceID(AndroidResourceName.filterButton));
            if (filterButton != null) {
                filterButton.Click += delegate {
                    // Checked at click time, since the source may be set or replaced after the
                    // button is wired.
                    if (_displaySource != null) {
                        _displaySource.onSelectFilter ();
                    }
                };
            }

            return view;
        }

        public override void OnStart ()
        {
            base.OnStart ();
            if (_displayer != null) {
                // Runs on every start, not just the first, so the displayer is notified each time
                // the fragment becomes visible again.
                _displayer.onViewLoaded ();
            }
        }

        /// <summary>
        /// Re-reads the current entries; call it after displayEntries changes in place, which the
        /// setter alone would not signal.
        /// </summary>
        public void refresh()
        {
            if (formsListAdapter != null) {
                formsListAdapter.displaySource = _displaySource;
                formsListAdapter.NotifyDataSetChanged ();
            }
        }

        public void showDownloadSpinner(bool show)
        {

            if (downloadSpinner != null) {
                if (show) {
                    downloadSpinner.Visibility = Android.Views.ViewStates.Visible;
                } else {
                    // Gone rather than Invisible, so the hidden spinner takes no layout space.
                    downloadSpinner.Visibility = Android.Views.ViewStates.Gone;
                }
            }
        }

        private void formsListItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e) {
            FormOrDocEntry entry = entryAt (e.Position);
            if (entry != null) {
                if (android_ui != null) {
                    // An entry with docMeta opens that saved document even if it also has
                    // formMeta; only entries without a document start a new one from the form.
                    if (entry.docMeta != null) {
                        android_ui.onOpenFormDocument (entry.docMeta);
                    } else if (entry.formMeta != null) {
                        android_ui.onNewFormDocument (entry.formMeta);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for a missing source, missing entries, or a position past the end.
        /// </summary>
        public FormOrDocEntry entryAt(int position) {
            if (_displaySource != null) {
                if (_displaySource.displayEntries != null) {
                    if (_displaySource.displayEntries.Count > position) {
                        return _displaySource.displayEntries [position];
                    }
                }
            }
            return null;
        }
    }
}
