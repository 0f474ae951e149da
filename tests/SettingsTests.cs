/*
 * Drives the settings pane through typed commands and checks the screen text, the shared AppState
 * fields and the requests the portal replacement logged. Account starts a fresh phone and fills
 * license, user and password without logging in, so each test chooses what triggers the credential
 * check.
 */
using System.Linq;
using Device;
using SelleDor;
using Xunit;

namespace Tests
{
	public class SettingsTests
	{
		/// <summary>
		/// Only typing: the phone stays on the settings pane and nothing reaches the portal until
		/// debug_login is tapped or the pane is left.
		/// </summary>
		static Phone Account(string license, string user, string password)
		{
			Phone phone = Launcher.Start();
			phone.After("tap nav_tb_settings", "type debug_license " + license, "type debug_username " + user, "type debug_password " + password);
			return phone;
		}

		[Fact]
		public void AValidLoginAlertsSetsTheLoginModeAndFetchesTheFormsForThatLicense()
		{
			Phone phone = Account("CR00000A", "hr", "hrpass");

			Assert.Contains("Dialog \"Login\": You are now logged in as CR00000A in server beta.", phone.After("tap debug_login"));
			Assert.Equal("HR", AppState.Instance.LoginMode);
			// The form fetch must be the most recent request; the license is logged after the
			// path, separated by a space.
			Assert.EndsWith("/BETA/form.php?local_csv_filename=site_dashboard.csv license=CR00000A", Launcher.PortalLog.Last());
			// "ok" dismisses the login dialog and "home" opens the drawer, which hides HR
			// Commander outside Employee mode.
			Assert.DoesNotContain("HR Commander", phone.After("ok", "home"));
		}

		[Fact]
		public void WrongCredentialsAreAlertedAndChangeNothing()
		{
			Phone phone = Account("CR00000A", "hr", "wrong");

			Assert.Contains("The credentials you have entered are incorrect.", phone.After("tap debug_login"));
			// Employee is the mode left by Launcher.Start, so a refused login keeps it and the
			// check itself was sent with that mode.
			Assert.Equal("Employee", AppState.Instance.LoginMode);
			Assert.Contains("POST portal.example /BETA/check_login.php?mode=Employee", Launcher.PortalLog.Last());
		}

		[Fact]
		public void ChangedCredentialsAreCheckedOnReturnToTheList()
		{
			Phone phone = Account("CR00000A", "hr", "hrpass");

			// No login tap here: leaving the pane for the forms tab is what sends the changed
			// credentials.
			Assert.Contains("You are now logged in as CR00000A", phone.After("tap nav_tb_forms"));
			Assert.Contains("row 0 (White): Daily Activity Report", phone.After("ok"));
		}

		[Fact]
		public void ChoosingFcsSendsTheAppToTheFcsServer()
		{
			Phone phone = Launcher.Start();
			phone.After("tap nav_tb_settings", "tap debug_edit_server_settings", "tap fcs_server_radio");

			Assert.Equal("drarira", AppState.Instance.serverName);
			// The whole log is joined because the enumerate request need not be the last one
			// logged.
			Assert.Contains("POST forms.example /PHP/enumerate_forms.php", string.Join("\n", Launcher.PortalLog));
			// Leaving and reopening the settings shows that the FCS choice was kept, not just
			// displayed.
			Assert.Contains("RadioButton fcs_server_radio \"FCS\" (checked)", phone.After("tap nav_tb_forms", "tap nav_tb_settings", "tap debug_edit_server_settings"));
		}

		[Fact]
		public void TheFcsLicenseTakesOnlyAnFcsServer()
		{
			Phone phone = Account("LICENSE_CODE_PLACEHOLDER", "", "x");

			string refused = phone.After("tap debug_edit_server_settings", "tap alpha_server_radio");

			// The refused radio leaves Beta checked and serverName unchanged; after "ok", the FCS
			// Beta radio is accepted.
			Assert.Contains("Dialog \"Server\": FCS users must select FCS or FCS Beta servers.", refused);
			Assert.Contains("RadioButton beta_server_radio \"Beta\" (checked)", refused);
			Assert.Equal("beta", AppState.Instance.serverName);
			phone.After("ok", "tap fcs_beta_server_radio");
			Assert.Equal("fcsbeta", AppState.Instance.serverName);
		}

		[Fact]
		public void TheDrariraLicenseIsMovedToTheFcsServerOnLogin()
		{
			Phone phone = Account("CH20017P", "", "drarira");

			string moved = phone.After("tap debug_login");

			Assert.Contains("We have a new server for DRARIRA users", moved);
			Assert.Contains("RadioButton fcs_server_radio \"FCS\" (checked)", moved);
			// The FCS radio maps to serverName "drarira", the same value set by choosing FCS
			// directly.
			Assert.Equal("drarira", AppState.Instance.serverName);
		}
	}
}
