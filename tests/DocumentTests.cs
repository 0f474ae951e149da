/*
 * Checks that a form document holding two fields, one with a caption, keeps its UUID and its form
 * data through saveToJSON and Document.documentFromJSON.
 */
using Newtonsoft.Json.Linq;
using SelleDor.Documents;
using Xunit;

namespace Tests
{
	public class DocumentTests
	{
		[Fact]
		public void SavedFormDocumentReadsBackWithItsIdAndData()
		{
			var document = new FormDocument();
			document.updateFormData(JArray.Parse("[{\"name\":\"guard\",\"value\":\"Bob\"},{\"name\":\"post\",\"value\":\"Gate 3\",\"caption\":\"Post\"}]"));

			var copy = (FormDocument)Document.documentFromJSON(document.saveToJSON());

			Assert.Equal(document.UUID, copy.UUID);
			Assert.Equal(document.getFormDataJSON().ToString(), copy.getFormDataJSON().ToString());
		}
	}
}
