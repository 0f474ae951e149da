/*
 * Routes the page's file-input requests to the activity's image picker, handing over the WebView's
 * callback so the picked result can be delivered back to the page.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Webkit;
using Android.Widget;

namespace SelleDor
{
    public class MyWebChromeClient : WebChromeClient
    {
        public AppAndroidUI app_ui;
    	public IValueCallback mUploadMessage;

        /// <summary>
        /// app_ui is a public field and must be assigned before a chooser opens. The callback is
        /// registered with the activity before the picker dialog is shown, and returning true tells
        /// the WebView that the app handles the chooser.
        /// </summary>
        [Register ("onShowFileChooser", "(Landroid/webkit/WebView;Landroid/webkit/ValueCallback;Landroid/webkit/WebChromeClient$FileChooserParams;)Z", "GetOnShowFileChooser_Landroid_webkit_WebView_Landroid_webkit_ValueCallback_Landroid_webkit_WebChromeClient_FileChooserParams_Handler")]
        public override bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, WebChromeClient.FileChooserParams fileChooserParams)
        {
            Console.WriteLine ("openFile Chooser");
            if (app_ui != null) {
                mUploadMessage = filePathCallback;
                app_ui.activity.SetResultCallBack (mUploadMessage);
                app_ui.activity.showImagePickerDialog ();
            } else {
                Console.WriteLine ("app_ui null");
            }
            return true;
        }
    }
}
