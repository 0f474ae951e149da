/*
 * Defines the base displayer, which pairs a screen with its fragment. Also defines the Android UI,
 * which shows those fragments through the activity, hides the keyboard on each switch, and shows
 * simple OK alerts.
 */
using System.IO;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Telephony;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json.Linq;

namespace SelleDor
{
    public class WorkingViewDisplayer
    {
        /// <summary>
        /// Set by subclass constructors. Stays null if a subclass builds no fragment.
        /// </summary>
        protected Android.App.Fragment view_fragment;

        /// <summary>
        /// Gets the fragment.
        /// </summary>
        /// <value>The fragment.</value>
        public Android.App.Fragment Fragment
        {
            get { return view_fragment; }
        }


        public WorkingViewDisplayer() 
        {  
        }

        /// <summary>
        /// Hook run once the screen's view has started; web fragments call it from OnStart.
        /// </summary>
        public virtual void onViewLoaded()
        {
        }
    }

    public class AppAndroidUI : AppUI
    {
        public AppAndroidActivity activity;

        public AppAndroidUI(AppAndroidActivity nactivity) : base()
        {
            activity = nactivity;
        }

        public override void ShowWorkingView(WorkingViewDisplayer view)
        {
            // The displayer is recorded first, then the keyboard is closed before the new fragment
            // replaces the old one.
            base.ShowWorkingView(view);
            stopTextInput();
            Android.App.Fragment frag = view.Fragment;
            activity.ShowFragment(frag);
        }

        public int AndroidResourceID(AndroidResourceName name)
        {
            return activity.AndroidResourceID(name);
        }


        public override void showSimpleAlert( string title, string message, jobCompletion okCompletion )
        {
            var ab = new AlertDialog.Builder(activity);

            ab.SetTitle(title);
            ab.SetMessage(message);

            // The OK button runs okCompletion only if one was given. Show returns at once, so code
            // after showSimpleAlert does not wait for the user.
            ab.SetPositiveButton("OK", delegate( object senderAlert, DialogClickEventArgs args )
                {
                    if (okCompletion != null)
                    {
                        okCompletion();
                    }
                }
            );

            AlertDialog ad = ab.Create();
            ad.Show();
        }

        public void stopTextInput()
        {
            var inputManager = (Android.Views.InputMethods.InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            View decorView = activity.Window.DecorView;
            if (decorView == null)
            {
                decorView = new View(activity);
            }
            // Flag 0 hides the keyboard with no extra conditions. The view's window token
            // identifies which window to act on.
            inputManager.HideSoftInputFromWindow(decorView.WindowToken, 0);
            View focused_item = ((ViewGroup)activity.Window.DecorView).FocusedChild; // another way to get current focused child
            if (focused_item != null)
            {
                focused_item.ClearFocus();
            }
        }
    }
}
