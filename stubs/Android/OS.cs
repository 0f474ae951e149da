// Stand-in for Android.OS, Android.Runtime and Android.Preferences: the main thread's queue, Build, StrictMode,
// the storage folders, and shared preferences kept in a file under the data folder.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading;

namespace Android.OS
{
	public class Bundle { }

	public interface IBinder { }

	/// <summary>The main thread's queue, like Android's looper: await continuations, page loads and script results run on it.</summary>
	public sealed class Looper : SynchronizationContext
	{
		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		internal static int Busy;

		internal static void Post(Action action) { queue.Add(action); }

		public override void Post(SendOrPostCallback d, object state) { queue.Add(() => d(state)); }

		public override void OperationStarted() { Interlocked.Increment(ref Busy); }

		public override void OperationCompleted() { Interlocked.Decrement(ref Busy); }

		/// <summary>Runs the queue on this thread until it is empty and nothing is in flight.</summary>
		internal static void RunUntilIdle()
		{
			while (true) {
				if (queue.TryTake(out Action action, Volatile.Read(ref Busy) > 0 ? 20 : 50)) {
					action();
				} else if (Volatile.Read(ref Busy) == 0) {
					return;
				}
			}
		}
	}

	public enum BuildVersionCodes { M = 23 }

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>
			/// Fixed at 23 (M) here, whatever the host, while Android reports the device's API
			/// level.
			/// </summary>
			public static BuildVersionCodes SdkInt { get { return BuildVersionCodes.M; } }
			public static string Incremental { get { return "stand-in"; } }
			public static string Codename { get { return "REL"; } }
		}
	}

	public static class StrictMode
	{
		/// <summary>
		/// The policy is dropped here, while Android applies it to the process.
		/// </summary>
		public static void SetVmPolicy(VmPolicy policy) { }

		public sealed class VmPolicy
		{
			public sealed class Builder
			{
				public VmPolicy Build() { return new VmPolicy(); }
			}
		}
	}

	public static class Environment
	{
		public const string DirectoryPictures = "Pictures";

		public static Java.IO.File GetExternalStoragePublicDirectory(string type)
		{
			return new Java.IO.File(Path.Combine(Android.App.Application.DataFolder, "sdcard", type));
		}
	}
}

namespace Android.Runtime
{
	[AttributeUsage(AttributeTargets.All)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name, string signature, string connector) { }
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Android.Preferences
{
	public static class PreferenceManager
	{
		public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context)
		{
			return new SharedPreferences(Path.Combine(Android.App.Application.DataFolder, "shared_prefs", "default.json"));
		}

		sealed class SharedPreferences : Android.Content.ISharedPreferences, Android.Content.ISharedPreferencesEditor
		{
			readonly string file;
			readonly Dictionary<string, string> values;

			public SharedPreferences(string file)
			{
				this.file = file;
				values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
			}

			public string GetString(string key, string defValue) { return values.TryGetValue(key, out string value) ? value : defValue; }

			public Android.Content.ISharedPreferencesEditor Edit() { return this; }

			/// <summary>
			/// The change is visible to GetString at once, because the editor is the preferences
			/// object itself; Android's editor holds changes apart until Commit or Apply.
			/// </summary>
			public Android.Content.ISharedPreferencesEditor PutString(string key, string value)
			{
				values[key] = value;
				return this;
			}

			public bool Commit()
			{
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllText(file, JsonSerializer.Serialize(values));
				return true;
			}
		}
	}
}
