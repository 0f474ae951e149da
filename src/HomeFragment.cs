/*
 * Home screen fragment whose two buttons open documents or form selection through the shared UI
 * controller. Other public methods pass the home and download actions on to the same controller.
 * Each handler checks that the controller is set.
 */
using System;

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
    public class HomeFragment : Fragment
    {
        protected AppAndroidUI android_ui;
        protected Button documentButton;
        protected Button selectFormButton;

        /// <summary>
        /// Must be set before OnCreateView, which uses android_ui without a null check to inflate
        /// and find its buttons.
        /// </summary>
        public AppAndroidUI AndroidUI { set { android_ui = value; } }


        public override void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate (android_ui.AndroidResourceID(AndroidResourceName.HomeFragment), container, false);

            documentButton = view.FindViewById<Button>(android_ui.AndroidResourceID(AndroidResourceName.DocumentButton));
            selectFormButton = view.FindViewById<Button>(android_ui.AndroidResourceID(AndroidResourceName.SelectFormButton));
            // Both buttons must exist in the layout; FindViewById returning null would fail here
            // when the handlers are attached.
            documentButton.Click += (object sender, EventArgs e) =>
            {
                onDocument();
            };

            selectFormButton.Click += (object sender, EventArgs e) =>
            {
                onSelectForm();
            };

            return view;
        }


        public override void OnStart ()
        {
            base.OnStart ();
        }

        /// <summary>
        /// Called from outside this fragment, since neither button is wired to it.
        /// </summary>
        public void onHome(){
            if (android_ui != null) {
                android_ui.ShowHomeView ();
            }
        }

        public void onDocument(){
            if (android_ui != null) {
               android_ui.onShowDocument ();
            }
        }

        /// <summary>
        /// onDownloadForm and onDownloadForms are also not wired to any button here and only
        /// forward to the controller.
        /// </summary>
        public void onDownloadForm(){
            if (android_ui != null) {
                android_ui.onDownloadForm();
            }
        }

        public void onDownloadForms(){
            if (android_ui != null) {
                android_ui.onDownloadForms();
            }
        }

        public void onSelectForm(){
            if (android_ui != null) {
                android_ui.onSelectForm();
            }
        }
    }
}
