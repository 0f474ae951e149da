/*
 * Checks what a fresh launch shows, how the login mode shapes the drawer, and that typed account
 * fields survive a real restart. The restart case runs the Device program twice as a separate
 * dotnet process on one data folder, writes commands to its standard input and reads every screen
 * it prints from standard output.
 */
using System;
using System.Diagnostics;
using System.IO;
using Device;
using SelleDor;
using Xunit;

namespace Tests
{
	public class StartTests
	{
		[Fact]
		public void LaunchShowsTheFormsListAndSettingsShowsTheManifestVersion()
		{
			Phone phone = Launcher.Start();
			Assert.Contains("ListView formslist", phone.Screen());
			Assert.Contains("ImageButton nav_tb_settings", phone.Screen());

			string settings = phone.After("tap nav_tb_settings");

			Assert.Contains("TextView version \"Version: 1.0\"", settings);
			Assert.Contains("EditText debug_license \"CR00000A\"", settings);
			Assert.Contains("EditText debug_password \"cirrus\"", settings);
		}

		[Fact]
		public void TheDrawerHidesHrCommanderUnlessTheLoginModeIsEmployee()
		{
			Assert.Contains("item \"HR Commander\"", Launcher.Start().After("home"));

			AppState.Instance.LoginMode = "HR";
			// Restarting on the same folder makes the phone start with LoginMode HR, without the
			// data wipe Launcher.Start would do.
			string drawer = Phone.Start(Android.App.Application.DataFolder).After("home");

			Assert.Contains("DrawerLayout drawer_layout (drawer open)", drawer);
			Assert.Contains("item \"Guard Tour\"", drawer);
			Assert.DoesNotContain("HR Commander", drawer);
		}

		[Fact]
		public void WhatIsTypedInTheAccountPaneIsKeptAfterTheDeviceRestarts()
		{
			// Called only to reset the portal and shared state; the child processes inherit
			// PORTAL_ADDRESS and use their own data folder.
			Launcher.Start();
			string data = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid());
			// "quit" ends the session; the second run proves the username came from disk.
			Run(data, "tap nav_tb_settings\ntype debug_username night-shift\nquit\n");

			string screens = Run(data, "tap nav_tb_settings\nquit\n");

			Assert.Contains("EditText debug_username \"night-shift\"", screens);
		}

		static string Run(string data, string commands)
		{
			var device = Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Device.dll") + "\" " + data) { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true });
			device.StandardInput.Write(commands);
			// Closing input marks the end of the commands.
			device.StandardInput.Close();
			// Standard error is drained and discarded so a full error pipe cannot stall the child
			// while standard output is read to the end.
			device.ErrorDataReceived += (sender, e) => { };
			device.BeginErrorReadLine();
			string screens = device.StandardOutput.ReadToEnd();
			device.WaitForExit();
			// A crash or nonzero exit fails the test even if the screens looked right.
			Assert.Equal(0, device.ExitCode);
			return screens;
		}
	}
}
