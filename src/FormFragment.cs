/*
 * Shows a form in the web view from its base class and wires the form's Save and Exit buttons to
 * the UI controller. FormDisplayer keeps the displayer in this class and in the base field, so
 * both see the same object.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace SelleDor
{
    public class FormFragment : WebFragment
    {
        protected FormDocumentDisplayer form_displayer;
        public FormDocumentDisplayer FormDisplayer {
            // Assigning also fills the base class's displayer, which the inherited web code uses.
            set { form_displayer = value; displayer = value; }
        }

        public override void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // android_ui comes from the base class and must be set before the view is inflated,
            // since it is used here without a null check.
            var view = inflater.Inflate (android_ui.AndroidResourceID(AndroidResourceName.FormFragment), container, false);
            postInflation (view);

            return view;
        }

        public override void postInflation(View nview)
        {
            // The base class sets up its own views first; the buttons are then found in the same
            // inflated view.
            base.postInflation (nview);

            Button saveButton = nview.FindViewById<Button> (android_ui.AndroidResourceID(AndroidResourceName.saveButton));
            // Each button is optional in the layout; a missing one is skipped rather than failing.
            if (saveButton != null) {
                saveButton.Click += delegate {
                    if (android_ui != null) {
                        android_ui.onSaveDocument ();
                    }
                };
            }

            Button cancelButton = nview.FindViewById<Button> (android_ui.AndroidResourceID(AndroidResourceName.formExitButton));
            if (cancelButton != null) {
                cancelButton.Click += delegate {
                    if (android_ui != null) {
                        // Exit discards nothing itself; it only returns to the forms and documents
                        // list.
                        android_ui.ShowFormsAndDocumentsView ();
                    }
                };
            }
        }
    }
}
