/*
 * Holds a task name and an optional string-to-string parameter dictionary, both fixed at
 * construction.
 */
using System.Collections.Generic;

namespace SelleDor {
	public sealed class TaskDetails
	{
		string name;
		Dictionary<string, string> parms;

		public string Name {
			get {
				return name;
			}
		}
		public Dictionary<string, string> Parms {
			get {
				return parms;
			}
		}

		public TaskDetails (string nname)
		{
			name = nname;
            // With this constructor Parms is null rather than empty.
            parms = null;
		}

 		public TaskDetails (string nname, Dictionary<string, string> nparms)
		{
			name = nname;
            parms = nparms;
		}
	}

}
