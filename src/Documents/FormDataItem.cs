using System;


using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SelleDor.Documents
{
	/// <summary>
	/// Form item.
	/// </summary>
	public class FormDataItem
	{
		/// <summary>
		/// Fields are public and can be changed directly, and none of them is validated.
		/// </summary>
		public string name;
		public string value;
		public string caption;

		/// <summary>
		/// Initializes a new instance of the <see cref="FormDataItem"/> class.
		/// </summary>
		/// <param name="inName">In name.</param>
		public FormDataItem(string inName)
		{
			name = inName;
			// The value starts empty instead of null, so it serializes as an empty string.
			value = "";
			caption = null;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FormDataItem"/> class.
		/// </summary>
		/// <param name="inName">In name.</param>
		/// <param name="inVal">In value.</param>
		public FormDataItem(string inName, string inVal)
		{
			name = inName;
			value = inVal;
			caption = null;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FormDataItem"/> class.
		/// </summary>
		/// <param name="info">Info.</param>
		public FormDataItem(JObject info)
		{
			name = "";
			value = "";
			caption = null;

			updateFromJSON (info);
		}

		/// <summary>
		/// Updates from json.
		/// </summary>
		/// <param name="info">Info.</param>
		public void updateFromJSON(JObject info)
		{
			// If parsing fails partway, the fields already read keep their new values and the rest
			// keep their old ones. The error is only logged.
			try
			{
				name = (string)info["name"];
				// A missing value key yields null, replacing the previous value.
				value = (string)info["value"];
				//couldn't get string.Empty to work for some reason...
				string captionString = (string)info["caption"];
				// A missing caption casts to null and is stored as null. Only an empty string is
				// explicitly turned into null. Either way, saveToJSON omits the key.
				if (captionString != "") 
				{
					//now handling a field that may or may not exist
					caption = captionString;
				} else 
				{
					caption = null;
				}
			}
			catch(Exception e) 
			{
				Console.WriteLine("Parse Error Reading FormDataItem: '{0}'", e);
			}

		}


		/// <summary>
		/// Saves the form item as a JSON object
		/// </summary>
		/// <returns>The form item as a JObject.</returns>
		public JObject saveToJSON()
		{
			JObject saveObj = new JObject ();

			saveObj.Add ("name", new JValue (name));
			saveObj.Add ("value", new JValue (value));

			//excluding caption unless it exists.
			if (caption != null) 
			{
				saveObj.Add ("caption", new JValue (caption));
			}

			return saveObj;
		}



	}
}
