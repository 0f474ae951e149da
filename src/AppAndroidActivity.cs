/*
 * Hosts the app's screens and image-attachment flow on an Android activity. Screens are swapped
 * through ShowFragment into a single frame, and app_ui is created once in OnCreate for the photo
 * handlers to use. A page first hands over a WebView file callback with SetResultCallBack, then
 * calls showImagePickerDialog. The chosen camera or gallery intent comes back to OnActivityResult,
 * which answers that callback exactly once. It also records the image in attachFiles and uploads
 * it through app_ui.
 */
using System;
using System.IO;

using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Provider;

using Android.Support.V7.App;
using Android.Support.V4.App;
using Android.Support.V4.Content;

using Android.Net;

namespace SelleDor
{
    /// <summary>
    /// Subclasses supply the resource ids. The permission and activity-result overrides below
    /// finish the picker flow that showImagePickerDialog starts.
    /// </summary>
    public abstract class AppAndroidActivity : AppCompatActivity, ActivityCompat.IOnRequestPermissionsResultCallback
    {
        /// <summary>
        /// Created in OnCreate after the base call, so it is null until then; OnActivityResult
        /// calls uploadImage on it.
        /// </summary>
        protected AppAndroidUI app_ui = null;

        /// <summary>
        /// Maps a platform-neutral resource name to the id generated for the concrete app; layouts,
        /// frames and buttons are all looked up through this.
        /// </summary>
        public abstract int AndroidResourceID(AndroidResourceName name);

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Set before base.OnCreate so the activity starts in portrait rather than being
            // recreated after an orientation change.
            RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;

            base.OnCreate (savedInstanceState);
            app_ui = new AppAndroidUI (this);
        }

        /// <summary>
        /// Only one fragment is shown at a time; it is found again through the "PresentedView" tag
        /// rather than through a stored field.
        /// </summary>
        public void ShowFragment(Android.App.Fragment new_fragment)
        {
            Android.App.Fragment present_view = FragmentManager.FindFragmentByTag ("PresentedView");
            // Passing the fragment already on screen does nothing, so no transaction is committed.
            if (present_view == new_fragment) {
                return;
            }

            var transaction = FragmentManager.BeginTransaction ();
            // The first call adds into the empty frame; later calls replace whatever holds the
            // tag, and the new fragment takes the tag over.
            if (present_view == null) {
                transaction.Add (AndroidResourceID(AndroidResourceName.PresentedViewFrame), new_fragment, "PresentedView");
            } else {
                transaction.Replace (AndroidResourceID(AndroidResourceName.PresentedViewFrame), new_fragment, "PresentedView");
            }
            transaction.Commit ();
        }

        /// <summary>
        /// Shows the Take Photo / Choose from Library / Cancel dialog once write-storage permission
        /// is held; otherwise the same dialog is built in OnRequestPermissionsResult after the
        /// request returns.
        /// </summary>
        public void showImagePickerDialog()
        {
            Console.WriteLine("SDKInt: " + Build.VERSION.SdkInt);
            Console.WriteLine("Incremental: " + Build.VERSION.Incremental);
            Console.WriteLine("CodeName: " + Build.VERSION.Codename);

            String[] items = new[]{"Take Photo", "Choose from Library", "Cancel"};

            if(ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted) {
                using (var builder = new Android.Support.V7.App.AlertDialog.Builder(this)){
                    builder.SetTitle("Add Photo");

                    // Which is the index into items: 0 opens the camera, 1 opens the gallery, and
                    // any other index (only Cancel, 2) answers the pending web callback with null.
                    builder.SetItems(items, (object sender, DialogClickEventArgs args) => 
                        {
                            if (args.Which == 0) // Take Photo 
                            { 
                                openCamera();
                            
                            } else if(args.Which == 1) { //choose photo from library
                                openGallery();
                            } else { // cancel
                                // The web file callback must receive a value, even null, before it
                                // is cleared, so the page is told nothing was picked.
                                mUploadMessage.OnReceiveValue(null);
                                mUploadMessage = null;
                            }
                        });

                    // Not cancelable, so leaving the dialog always goes through one of the three
                    // items and the callback is always answered.
                    builder.SetCancelable(false);

                    builder.Show();
                }
            } else {
                // Code 1001 here belongs to the permission callback; the camera also uses 1001,
                // but for OnActivityResult, so the two do not meet.
                RequestPermissions (new string[]{ Android.Manifest.Permission.WriteExternalStorage }, 1001);
            }
        }

        public void openGallery(){
            Console.WriteLine("AppAndroid openGallery");
            Intent i = new Intent (Android.Provider.MediaStore.ActionImageCapture);
            i.SetType("image/*");
            // SetAction replaces the capture action given to the constructor, so the chooser lists
            // GET_CONTENT handlers for any image type; the result arrives as request 1000.
            i.SetAction(Intent.ActionGetContent);
            StartActivityForResult( Intent.CreateChooser (i, "Select Picture"), 1000);
        }

        public void openCamera(){
            // A new file name per shot, built from the current milliseconds, keeps successive
            // photos from overwriting each other; OnActivityResult later reads this same field.
            imagesPath = new Java.IO.File (
                Android.OS.Environment.GetExternalStoragePublicDirectory (Android.OS.Environment.DirectoryPictures), 
                "CirrusTempImage_" + Java.Lang.JavaSystem.CurrentTimeMillis () + ".jpg") ;

            Intent imageCameraIntent = new Intent (Android.Provider.MediaStore.ActionImageCapture);
            // The camera writes the full image to this file URI, so the result intent's data is
            // not needed for request 1001.
            imageCameraIntent.PutExtra (Android.Provider.MediaStore.ExtraOutput, Android.Net.Uri.FromFile (imagesPath));
                
            StartActivityForResult (imageCameraIntent, 1001);
        }

        /// <summary>
        /// Default target until openCamera assigns a time-stamped file.
        /// </summary>
        Java.IO.File imagesPath = new Java.IO.File (Android.OS.Environment.GetExternalStoragePublicDirectory (Android.OS.Environment.DirectoryPictures), "CirrusTempImage.jpg") ;

        /// <summary>
        /// Pending WebView file-chooser callback; each result path below answers it once and then
        /// sets it to null.
        /// </summary>
        private Android.Webkit.IValueCallback mUploadMessage;

        /// <summary>
        /// Must be called before the picker dialog is shown, since every branch that finishes the
        /// flow calls into this callback.
        /// </summary>
        public void SetResultCallBack(Android.Webkit.IValueCallback newCallBack){
            Console.WriteLine("SetResultCallBack responding");
            mUploadMessage = newCallBack;
        }

        /// <summary>
        /// Returns the live list, not a copy, so clearFormData and later picks change what callers
        /// hold.
        /// </summary>
        public List<String> getAttachFiles(){
            return attachFiles;
        }

        private List<String> attachFiles = new List<String>();

        /// <summary>
        /// Request 1001 is the camera, 1000 the gallery chooser; other codes are only passed to the
        /// base class.
        /// </summary>
        protected override void OnActivityResult (int requestCode, Result resultCode, Intent data)
        {

            Console.WriteLine ("resultCode: " + resultCode + " requestCode: " + requestCode);
            Console.WriteLine ("data null" + (data == null));
            base.OnActivityResult (requestCode, resultCode, data);
            if (requestCode == 1001 && resultCode == Result.Ok){
                // Camera success: the URI is built from imagesPath, the file named in openCamera,
                // not from data.
                Android.Net.Uri[] results = new[] {Android.Net.Uri.FromFile (imagesPath) };
                mUploadMessage.OnReceiveValue(results);
                mUploadMessage = null;

                Console.WriteLine ("reached after mupload Message: ");

                // Cleared first, so the list only ever holds the latest picked image.
                attachFiles.Clear();
                attachFiles.Add (results[0].ToString());

                app_ui.uploadImage (results [0]);
            } else if  (requestCode == 1000 && resultCode == Result.Ok && data != null){

                // Gallery success also requires data, since the picked URI comes from data.Data;
                // ParseResult turns the same intent into the URI array the web callback expects.
                Android.Net.Uri thedata = data.Data;
                mUploadMessage.OnReceiveValue(
                    Android.Webkit.WebChromeClient.FileChooserParams.ParseResult((int)resultCode, data));
                mUploadMessage = null;

                attachFiles.Clear();
                attachFiles.Add (thedata.ToString());
                app_ui.uploadImage (thedata);

                            } else if (requestCode == 1000 || requestCode == 1001) {
                // Cancelled or failed camera or gallery results still answer the callback, with
                // null.
                mUploadMessage.OnReceiveValue(null);
                mUploadMessage = null;
            }
        }

        /// <summary>
        /// Only code 1001, the storage request from showImagePickerDialog, is handled; grantResults
        /// is not read before the dialog is rebuilt.
        /// </summary>
        public override void OnRequestPermissionsResult (int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Console.WriteLine("OnRequestPermissionsResult entered");
            base.OnRequestPermissionsResult (requestCode, permissions, grantResults);

            if(requestCode == 1001){
                String[] items = new[]{"Take Photo", "Choose from Library", "Cancel"};
                using (var builder = new Android.Support.V7.App.AlertDialog.Builder(this)){
                    builder.SetTitle("Add Photo");

                    builder.SetItems(items, (object sender, DialogClickEventArgs args) => 
                        {
                            if (args.Which == 0) // Take Photo 
                            { 
                                openCamera();
                            } else if(args.Which == 1) { //choose photo from library
                                openGallery();
                            } else { // cancel
                                mUploadMessage.OnReceiveValue(null);
                                mUploadMessage = null;
                            }
                        } );

                    builder.SetCancelable(false);
                    builder.Show();
                }

            }
        }

        /// <summary>
        /// Scales the bitmap to exactly 1000 by 1000 (aspect ratio not kept), inserts it into the
        /// media store, and parses the returned string into a URI.
        /// </summary>
        public Android.Net.Uri getImageUri(Android.Content.Context inContext, Android.Graphics.Bitmap inImage) {
            Android.Graphics.Bitmap scaledImage = Bitmap.CreateScaledBitmap (inImage, 1000, 1000, true);
            String path = Android.Provider.MediaStore.Images.Media.InsertImage (
                inContext.ContentResolver, scaledImage, "Title", null);
            Console.WriteLine("path: " + path);
            return Android.Net.Uri.Parse (path);
        }
       
        /// <summary>
        /// Returns the "_data" column of the first row for a content URI, or an empty string when
        /// there is no resolver or the query gives no cursor.
        /// </summary>
        public String getRealPathFromURI(Android.Net.Uri uri) {
            string doc_path = "";
            if (ContentResolver != null) {
                Android.Database.ICursor cursor = ContentResolver.Query(uri, null, null, null, null);
                if (cursor != null) {
                    try {
                        cursor.MoveToFirst();
                        // The cursor is closed in finally, so it is released even when reading the
                        // column throws.
                        int idx = cursor.GetColumnIndex("_data");
                        doc_path = cursor.GetString(idx);
                    } finally {
                        cursor.Close();
                    }
                }
            }
            return doc_path;
                    
        }

        /// <summary>
        /// Empties the attachment list that getAttachFiles hands out.
        /// </summary>
        public void clearFormData()
        {
            attachFiles.Clear();
        }
    }
}
