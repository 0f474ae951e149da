using System;
using System.Collections.Generic;


using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SelleDor.Documents
{
	/// <summary>
	/// Form document.
	/// Holds all the data for the app to manipulate and save.
	/// </summary>
	public class FormDocument : Document
	{
		/// <summary>
		/// Items are keyed by field name, so at most one item exists for each name.
		/// </summary>
		protected Dictionary<string,FormDataItem> formData;

		//While we do not need to save this information, we actually need to use it at certain points
		public JObject formMetaData = null;

		public FormDocument() 
		{
			formData = new Dictionary<string, FormDataItem> ();
		}

		public FormDocument(JObject inJSON) : base(inJSON)
		{
			string formName = (string)inJSON ["formName"];
			if (!String.IsNullOrEmpty (formName)) 
			{
				// Metadata is looked up from the form custodian and not read from the JSON. If the
				// form is unknown there, saving drops the title and formName.
				formMetaData = FormCustodian.Instance.getFormMetaData (formName);
			} 

			formData = new Dictionary<string, FormDataItem> ();

			// IMPORTANT METHOD: checks if this json contains any form data
			JArray formDataJSON = inJSON ["formData"] as JArray;
			// A missing or non-array formData leaves the document with no items.
			if (formDataJSON != null) {
				updateFormData (formDataJSON);
			}
		}


		/// <summary>
		/// Saves document to JSON for serialization.
		/// </summary>
		public override JObject saveToJSON()
		{
			JObject saveObj = base.saveToJSON ();

			JArray formDataJSON = getFormDataJSON ();
			// Item order in the saved array follows the dictionary's enumeration and is not a
			// documented order.
			saveObj.Add ("formData", formDataJSON);

			// Keep clear of "data" field!!!
			if (formMetaData != null) 
			{
				// Title and formName are written from the metadata, so a document loaded without
				// metadata saves without them.
				string titleString = (string)formMetaData ["title"];
				if (!String.IsNullOrEmpty (titleString)) 
				{
					saveObj.Add ("title", new JValue (titleString));
				} 

				string formNameString = (string)formMetaData ["formName"];
				if (!String.IsNullOrEmpty (formNameString)) 
				{
					saveObj.Add ("formName", new JValue (formNameString));
				} 
			}

			return saveObj;
		}

		public JArray getFormDataJSON()
		{
			JArray jFormData = new JArray ();

			foreach (KeyValuePair<string, FormDataItem> item in formData)
			{
				JObject curItem = item.Value.saveToJSON ();
				jFormData.Add (curItem);
			}

			return jFormData;
		}

		public void updateFormData(JArray inFormData)
		{
			// Each element must be a JSON object, or the cast throws. Later duplicates of a name
			// update the earlier item instead of adding another one.
			foreach( JObject formItem in inFormData ) 
			{
				// A missing name casts to null, and using null as a dictionary key throws.
				string name = (string)formItem["name"];

				if (formData.ContainsKey (name)) 
				{
					formData [name].updateFromJSON (formItem);
				} 
				else 
				{
					FormDataItem newItem = new FormDataItem (formItem);
					formData [name] = newItem;
				}
			}
		}
	}
}
