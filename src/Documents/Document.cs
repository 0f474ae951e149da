using System;


using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SelleDor.Documents
{
	/// <summary>
	/// Document.
	/// A base class for all documents.
	/// </summary>
	public class Document
	{
		//a unique identifier for the form
		protected Guid uuid;
		/// <summary>
		/// The identifier is fixed at construction and has no setter.
		/// </summary>
		public Guid UUID{ get { return uuid; } }

		/// <summary>
		/// Default constructor.
		/// </summary>
		public Document()
		{
			// A new document always gets a fresh random id.
			uuid = Guid.NewGuid();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Document"/> class.
		/// </summary>
		/// <param name="inJSON">In JSON.</param>
		public Document(JObject inJSON)
		{
			// A missing or empty uniqueID gives a new id, so loaded documents always have one. A
			// malformed non-empty string makes the Guid constructor throw.
			string uuidString = (string)inJSON["uniqueID"]; 
			if (!String.IsNullOrEmpty(uuidString)) 
			{
				uuid = new Guid (uuidString);
			} 
			else 
			{
				uuid = Guid.NewGuid ();
			}
		}


		/// <summary>
		/// Saves document into a JObject for serialization.
		/// </summary>
		/// <returns>The document serialized in a JObject ready for conversion to json</returns>
		public virtual JObject saveToJSON()
		{
			JObject saveObj = new JObject ();

			saveObj.Add ("uniqueID", new JValue (uuid.ToString ()));
			// The saved class name is what documentFromJSON later switches on. Renaming a subclass
			// changes what it writes.
			saveObj.Add ("documentClass", new JValue (this.GetType ().Name));

			return saveObj;
		}

		/// <summary>
		/// Factory method which returns the appropriate document type instance 
		/// given a generic JObject.
		/// </summary>
		/// <param name="inJSON">A JSON Object</param>
		public static Document documentFromJSON(JObject inJSON)
		{
			// A missing documentClass yields null, which falls through to a plain Document.
			string documentType = (string)inJSON["documentClass"];

			Document doc = null;
			// Only FormDocument is recognised. Every other class name loads as a base Document,
			// and only its id is kept.
			if (documentType == "FormDocument") 
			{
				doc = new FormDocument (inJSON);
			} else 
			{
				doc = new Document (inJSON);
			}


			return doc;
		}
	}
}
