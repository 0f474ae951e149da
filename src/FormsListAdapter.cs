/*
 * Adapts the display source's entries to list rows for the forms list. Count and the indexer read
 * displaySource on each call, so after changing it the owner must call NotifyDataSetChanged.
 * GetView fills each row's title and description and shades saved documents differently from plain
 * forms.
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
using Android.Provider;

using Android.Support.V7.App;
using Android.Support.V4.App;
using Android.Support.V4.Content;

using Android.Net;


public class FormsListAdapter : BaseAdapter<SelleDor.FormOrDocEntry>
{
    Activity context = null;
    protected SelleDor.AppAndroidUI android_ui;
    /// <summary>
    /// Set by FormsAndDocsFragment; while null the list shows no rows.
    /// </summary>
    public SelleDor.FormsAndDocsDisplaySource displaySource;

    public FormsListAdapter(Activity context, SelleDor.AppAndroidUI android_ui):base() {
        this.context = context;
        this.android_ui = android_ui;
    }

    public override long GetItemId(int position)
    {
        // Row ids are just positions, so they do not stay with an entry when the list changes.
        return position;
    }

    public override SelleDor.FormOrDocEntry this[int position]
    {
        get {
            if (displaySource != null) {
                if (displaySource.displayEntries != null) {
                    // Out-of-range positions give null rather than throwing; GetView then shows
                    // "Unknown".
                    if (displaySource.displayEntries.Count > position) {
                        return displaySource.displayEntries[position];
                    }
                }
            }
            return null;
        }
    }

    public override int Count
    {
        get {
            if (displaySource != null) {
                if (displaySource.displayEntries != null) {
                    return displaySource.displayEntries.Count;
                }
            }
            return 0;
        }
    }

    public override View GetView (int position, View convertView, ViewGroup parent)
    {
        View view = convertView;
        if (view == null) {
            // Views are inflated only when none is offered for reuse; a reused row is overwritten
            // field by field below.
            view = context.LayoutInflater.Inflate(android_ui.AndroidResourceID(SelleDor.AndroidResourceName.FormsListCell), null);
        }

        String cellTitle = "Unknown";
        SelleDor.FormOrDocEntry entry = this[position];
        String cellDescription = "";
        if (entry != null) {
            if (entry.formMeta != null) {
                cellTitle = (String)entry.formMeta["title"];
            }
            if (entry.docMeta != null) {
                // Saved documents are tinted pink and plain forms white, so the two are told apart
                // at a glance.
                view.SetBackgroundColor(Android.Graphics.Color.LightPink);
                String docDesc = (String)entry.docMeta["formDescription"];
                // The stored description wins; without one, date and time are used only when both
                // are present, e.g. sdate "A" and stime "B" give "A B", otherwise the description
                // stays empty.
                if (string.IsNullOrEmpty(docDesc)) {
                    String sdate = (String)entry.docMeta["sdate"];
                    String stime = (String)entry.docMeta["stime"];
                    if (!string.IsNullOrEmpty(sdate) && !string.IsNullOrEmpty(stime)) {
                        cellDescription = string.Format("{0} {1}", sdate, stime);
                    }
                } else {
                    cellDescription = docDesc;
                }
            } else if (entry.formMeta != null) {
                view.SetBackgroundColor(Android.Graphics.Color.White);
            }

        }
        // Both text views are always set, so a reused row never keeps the previous entry's text.
        view.FindViewById<Android.Widget.TextView>(android_ui.AndroidResourceID(SelleDor.AndroidResourceName.CellText)).Text = cellTitle;
        view.FindViewById<Android.Widget.TextView>(android_ui.AndroidResourceID(SelleDor.AndroidResourceName.CellDescription)).Text = cellDescription;
        return view;
    }
}
