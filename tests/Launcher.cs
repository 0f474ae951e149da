/*
 * Runs one portal replacement server for the whole run and starts each device app from scratch
 * against it. The static constructor picks a free loopback port, starts the server there on a
 * temporary data folder and publishes its address in PORTAL_ADDRESS. Start then clears the server
 * log and granted permissions, refills the portal data from the build output, gives the app a new
 * device folder and resets shared app state before booting the phone. Server, log and app state
 * are shared statics, hence the parallelization switch below.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Device;
using SelleDor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>Starts the app as the device does, on a fresh data folder, against the portal replacement with a fresh copy of its data.</summary>
	static class Launcher
	{
		/// <summary>
		/// One folder per run; Start deletes and refills it, so each test sees the shipped data
		/// rather than what earlier tests wrote.
		/// </summary>
		public static readonly string PortalData = Path.Combine(Path.GetTempPath(), "portal-" + Guid.NewGuid());

		static Launcher()
		{
			// Port 0 makes the OS choose a free port; the listener is stopped at once so the
			// server can bind that number.
			var socket = new TcpListener(IPAddress.Loopback, 0);
			socket.Start();
			int port = ((IPEndPoint)socket.LocalEndpoint).Port;
			socket.Stop();
			Portal.PortalServer.Start(port, PortalData);
			Environment.SetEnvironmentVariable("PORTAL_ADDRESS", "http://127.0.0.1:" + port);
		}

		public static Phone Start()
		{
			Portal.PortalServer.Log.Clear();
			// Clearing grants makes permission prompts appear again in each test.
			Android.Content.Context.Granted.Clear();
			if (Directory.Exists(PortalData)) {
				Directory.Delete(PortalData, true);
			}
			string source = Path.Combine(AppContext.BaseDirectory, "data");
			// Relative paths keep the folder layout; parents must be recreated because the whole
			// tree was just deleted, and File.Copy without overwrite relies on that.
			foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories)) {
				string copy = Path.Combine(PortalData, Path.GetRelativePath(source, file));
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy);
			}
			Android.App.Application.DataFolder = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid());
			AppState.Instance._useDefaultLicense();
			// The FormCustodian singleton outlives each test, so its private field is reset by
			// reflection; if the field is renamed, GetField returns null and SetValue throws.
			typeof(FormCustodian).GetField("lastFormUpdate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(FormCustodian.Instance, DateTime.MinValue);
			return Phone.Start(Android.App.Application.DataFolder);
		}

		/// <summary>Runs commands and answers the screen after them.</summary>
		public static string After(this Phone phone, params string[] commands)
		{
			foreach (string command in commands) {
				phone.Run(command);
			}
			return phone.Screen();
		}

		/// <summary>
		/// ToArray gives a snapshot, so later requests do not change what a test already holds.
		/// </summary>
		public static string[] PortalLog { get { return Portal.PortalServer.Log.ToArray(); } }
	}
}
