/*
 * Exercises screens that show portal pages in a web view, reached through drawer items, direct
 * AppUI calls made through phone.Do, and app links sent as "link" commands. Assertions read the
 * rendered screen, the request log, the files FormCustodian saves and values the page script sees
 * through "js" commands.
 */
using System.IO;
using Device;
using SelleDor;
using Xunit;

namespace Tests
{
	public class WebScreenTests
	{
		[Fact]
		public void ADrawerPageLoadsWithTheSessionCookies()
		{
			string binder = Launcher.Start().After("home", "drawer Binder");

			Assert.Contains("url: https://portal.example/BETA/upload_form_binder.php", binder);
			Assert.Contains("page: Binder Binder uploads for license CR00000A", binder);
			// Contains on the log array needs an exact entry, not a substring.
			Assert.Contains("GET portal.example /BETA/upload_form_binder.php license=CR00000A", Launcher.PortalLog);
		}

		[Fact]
		public void GuardTourOpensItsPageAndReturnsToTheList()
		{
			Phone phone = Launcher.Start();

			Assert.Contains("url: https://portal.example/BETA/assignments.php", phone.After("home", "drawer Guard Tour"));
			Assert.Contains("ListView formslist", phone.After("tap nav_form_exit"));
		}

		[Fact]
		public void HrCommanderIsRefusedToOtherLoginModes()
		{
			Phone phone = Launcher.Start();
			AppState.Instance.LoginMode = "HR";

			// ShowClockIn must fall back to the forms list when the mode is not Employee.
			phone.Do(AppUI.Instance.ShowClockIn);

			Assert.Contains("ListView formslist", phone.Screen());
		}

		[Fact]
		public void ADownloadFormLinkSavesTheFormAndBackReturns()
		{
			Phone phone = Launcher.Start();
			phone.Do(AppUI.Instance.onDownloadForm);
			Assert.Contains("page: Download Forms Forms for license CR00000A", phone.Screen());

			// Deleting the saved form first proves the link below downloads it again.
			File.Delete(FormCustodian.Instance.pathToForm("incident_report"));

			// The link carries JSON naming a function and a csv file; the form is saved under the
			// name without ".csv".
			phone.Run("link archonapp://{\"function\":\"downloadForm\",\"csv_filename\":\"incident_report.csv\"}");

			Assert.Contains("<title>Incident Report</title>", File.ReadAllText(FormCustodian.Instance.pathToForm("incident_report")));
			Assert.Contains("ListView formslist", phone.After("link cirrus:back"));
		}

		[Fact]
		public void AFirstPhotoAsksForStorageThenTheCameraAnswersThePage()
		{
			Phone phone = Launcher.Start();
			phone.After("home", "drawer Binder");

			// Launcher.Start cleared grants, so this first photo also goes through the storage
			// request before the camera answers.
			Assert.Contains("item 0: Take Photo", phone.After("file"));
			phone.After("item 0");

			// The page receives a JSON string holding a file URL to a numbered temporary jpg.
			Assert.Matches("^\"file://.*/Pictures/CirrusTempImage_\\d+\\.jpg\"$", phone.Run("js uploaded"));
			Assert.Contains("item 1: Choose from Library", phone.After("file"));
			phone.After("item 1");
			// The library choice answers with the same temporary image name pattern.
			Assert.Matches("CirrusTempImage_", phone.Run("js uploaded"));
		}

		[Fact]
		public void CancelOrAnEmptyGalleryAnswersThePageWithNothing()
		{
			Phone phone = Launcher.Start();
			// Item 2 cancels the photo dialog.
			phone.After("home", "drawer Binder", "file", "item 2");

			// A cancel answers the page with an empty JSON string.
			Assert.Equal("\"\"", phone.Run("js uploaded"));
			Assert.Contains("Dialog \"Add Photo\"", phone.After("file"));
			// Choosing an empty library must leave the page able to open the dialog again.
			phone.After("item 1");
			Assert.Contains("Dialog \"Add Photo\"", phone.After("file"));
		}

		[Fact]
		public void TheHomeScreenOpensAnEmptyFormAndTheList()
		{
			Phone phone = Launcher.Start();
			phone.Do(AppUI.Instance.ShowHomeView);

			// nav_bottom opens a blank form, recognised by its Save button.
			Assert.Contains("Button save \"Save\"", phone.After("tap nav_bottom"));
			phone.Do(AppUI.Instance.ShowHomeView);
			Assert.Contains("ListView formslist", phone.After("tap show_select_forms_list"));
		}
	}
}
