/*
 * Drives the app through Launcher and Phone commands, then checks the screen text Phone.Screen
 * writes, the app's forms and save folders, and the portal's request log. The cases cover the
 * first download and listing, saving and reopening a document, a refresh that meets local changes
 * and forms dropped from the portal, the documents-only filter, a rejected save, and resuming soon
 * after launch.
 */
using System;
using System.IO;
using System.Linq;
using Device;
using Newtonsoft.Json.Linq;
using SelleDor;
using Xunit;

namespace Tests
{
	public class FormsTests
	{
		static string Form(string name) { return FormCustodian.Instance.pathToForm(name); }

		static string[] Documents(string form) { return Directory.GetFiles(AppPaths.userSaveFolder(form)); }

		/// <summary>
		/// Going through Do runs the refresh on the device's main-thread context and waits until
		/// the app is idle, so work it posts has finished before the checks.
		/// </summary>
		static void Refresh(Phone phone) { phone.Do(FormCustodian.Instance.refreshForms); }

		[Fact]
		public void LaunchDownloadsTheFormsAndListsThemByTitleWithoutDashboards()
		{
			string list = Launcher.Start().Screen();

			Assert.True(File.Exists(Path.Combine(AppPaths.userFormsFolder(), "metaData.json")));
			// The dashboard form is downloaded like the others even though the list leaves it out.
			Assert.Contains("<title>Site Dashboard</title>", File.ReadAllText(Form("site_dashboard")));
			Assert.Contains("row 0 (White): Daily Activity Report", list);
			Assert.Contains("row 1 (White): Incident Report", list);
			Assert.DoesNotContain("Site Dashboard", list);
			Assert.DoesNotContain("ProgressBar", list);
		}

		[Fact]
		public void ANewDocumentIsSavedToItsFileAndListedAsAPinkRow()
		{
			Phone phone = Launcher.Start();
			phone.After("row 0", "js fields.guard = 'Bob'", "tap save");

			JObject saved = JObject.Parse(File.ReadAllText(Documents("daily_report").Single()));
			Assert.Equal("Bob", (string)saved.SelectToken("document.formData[?(@.name == 'guard')].value"));
			Assert.Equal((string)saved["document"]["uniqueID"], (string)saved["metaData"]["DocumentUUID"]);
			Assert.Contains("row 1 (LightPink): Daily Activity Report | End of shift summary", phone.After("tap nav_form_exit"));
		}

		[Fact]
		public void ASavedDocumentOpensWithItsValuesAndSavesToTheSameFile()
		{
			Phone phone = Launcher.Start();
			phone.After("row 0", "js fields.guard = 'Bob'", "tap save", "tap nav_form_exit", "row 1");
			// Phone's js command answers JSON-encoded, so the string Bob comes back with its
			// quotes.
			Assert.Equal("\"Bob\"", phone.Run("js fields.guard"));

			phone.After("js fields.notes = 'Quiet night'", "tap save");

			Assert.Contains("Quiet night", File.ReadAllText(Documents("daily_report").Single()));
		}

		[Fact]
		public void AnUpdateKeepsLastUsedAndANewerLocalForm()
		{
			Phone phone = Launcher.Start();
			string metaData = Path.Combine(AppPaths.userFormsFolder(), "metaData.json");
			var forms = JArray.Parse(File.ReadAllText(metaData));
			forms[0]["lastUsed"] = 1234;
			forms.Add(new JObject { ["title"] = "No name" });
			File.WriteAllText(metaData, forms.ToString());
			File.WriteAllText(Form("incident_report"), "edited here");
			// An hour ahead of now, the local copy is newer than the portal's html_timestamp,
			// which is the served file's last write time, so the refresh must keep it.
			File.SetLastWriteTimeUtc(Form("incident_report"), DateTime.UtcNow.AddHours(1));

			Refresh(phone);

			Assert.Equal(1234, (int)JArray.Parse(File.ReadAllText(metaData))[0]["lastUsed"]);
			Assert.Equal("edited here", File.ReadAllText(Form("incident_report")));
			Assert.NotEqual("edited here", File.ReadAllText(Form("daily_report")));
		}

		[Fact]
		public void AFormGoneFromThePortalIsDeletedUnlessItHasDocuments()
		{
			Phone phone = Launcher.Start();
			phone.After("row 0", "js fields.guard = 'Bob'", "tap save", "tap nav_form_exit");
			File.Delete(Path.Combine(Launcher.PortalData, "forms", "daily_report.html"));
			File.Delete(Path.Combine(Launcher.PortalData, "forms", "incident_report.html"));
			// Both forms leave the portal, but only daily_report still has a saved document; with
			// incident_report's save folder deleted it has none.
			Directory.Delete(AppPaths.userSaveFolder("incident_report"));

			Refresh(phone);

			Assert.True(File.Exists(Form("daily_report")));
			Assert.False(File.Exists(Form("incident_report")));
			Assert.Contains("row 0 (LightPink): Unknown | End of shift summary", phone.Screen());
		}

		[Fact]
		public void TheFilterShowsOnlyDocumentsUntilTappedAgain()
		{
			Phone phone = Launcher.Start();
			phone.After("row 0", "js fields.guard = 'Bob'", "tap save", "tap nav_form_exit");

			string documents = phone.After("tap filtered_form_list");
			Assert.Contains("row 0 (LightPink): Daily Activity Report", documents);
			Assert.DoesNotContain("row 1", documents);

			// With the filter off the forms come back, Incident Report now following the saved
			// document's row.
			Assert.Contains("row 2 (White): Incident Report", phone.After("tap filtered_form_list"));
		}

		[Fact]
		public void ASaveThatThePageAnswersWithErrorsWritesNothing()
		{
			Phone phone = Launcher.Start();
			phone.After("row 1", "js fields.details = 'Door open'", "tap save");

			Assert.Empty(Documents("incident_report"));
		}

		[Fact]
		public void ResumeChecksForFormsAtMostEveryTwoHours()
		{
			Phone phone = Launcher.Start();
			int requests = Launcher.PortalLog.Length;

			phone.After("resume");

			// The launch has just checked the portal, so a pause and resume right after must not
			// add a request to its log.
			Assert.Equal(requests, Launcher.PortalLog.Length);
		}
	}
}
