// The device: starts the app with its data folder (argument or DEVICE_DATA, default .device), then reads one
// command a line and prints the screen after each. The app's own log goes to standard error.
using System;
using System.IO;

namespace Device
{
	static class Program
	{
		static int Main(string[] args)
		{
			TextWriter screen = Console.Out;
			Console.SetOut(Console.Error);
			string data = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("DEVICE_DATA") ?? ".device";
			try {
				Phone phone = Phone.Start(data);
				screen.WriteLine(phone.Screen());
				string line;
				while ((line = Console.In.ReadLine()) != null && line.Trim() != "quit") {
					if (line.Trim() == "") {
						continue;
					}
					screen.WriteLine("> " + line);
					try {
						string answer = phone.Run(line);
						if (answer != null) {
							screen.WriteLine(answer);
						}
					} catch (CommandError e) {
						screen.WriteLine(e.Message);
					}
					screen.WriteLine(phone.Screen());
				}
				return 0;
			} catch (Exception e) {
				screen.WriteLine("FATAL EXCEPTION: " + e);
				return 1;
			}
		}
	}
}
