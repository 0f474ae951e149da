// Stand-in for the Java types that Xamarin.Android binds (Java.Lang, Java.IO): only what the app calls.
namespace Java.Lang
{
	public interface ICharSequence { }

	/// <summary>A Java object; strings and arrays convert to it, as Xamarin's bindings allow.</summary>
	public class Object
	{
		internal readonly object Value;

		public Object() { }

		internal Object(object value) { Value = value; }

		public static implicit operator Object(string value) { return value == null ? null : new String(value); }

		public static implicit operator Object(Object[] value) { return value == null ? null : new Object(value); }

		public override string ToString() { return Value?.ToString() ?? base.ToString(); }
	}

	public sealed class String : Object, ICharSequence
	{
		public String(string value) : base(value) { }
	}

	public static class JavaSystem
	{
		public static long CurrentTimeMillis() { return System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string path) { Path = path; }

		public File(File parent, string name) : this(System.IO.Path.Combine(parent.Path, name)) { }

		public string Path { get; }

		public string AbsolutePath { get { return System.IO.Path.GetFullPath(Path); } }
	}
}
