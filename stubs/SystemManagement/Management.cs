// Stand-in for System.Management (WMI) off Windows. Only the members the suite calls when it runs
// here. Queries (SELECT <properties|*> FROM <class> [WHERE <property> = <value> [AND ...]]) and
// method calls are answered from the simulated notebook in the folder named by PELRAVEL_MACHINE:
// wmi/<namespace path, lower case>/<class>.tsv holds the instances (see stubs/machine/README.txt),
// <class>.methods the methods, ec.bin the 256-byte EC RAM.
namespace System.Management {
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Text.RegularExpressions;

	public class ManagementException : SystemException {
		public ManagementException(string message) : base(message) {
		}
	}

	public class ManagementPath {
	}

	public class InvokeMethodOptions {
	}

	public class ManagementScope {
		internal readonly string Folder;

		public ManagementScope(string path) {
			string machine = Environment.GetEnvironmentVariable("PELRAVEL_MACHINE") ?? "";
			string ns = Regex.Replace(path, @"^\\\\[^\\]*\\", "").ToLowerInvariant();
			Folder = Path.Combine(machine, "wmi", Path.Combine(ns.Split('\\', '/')));
		}

		public void Connect() {
			if (!Directory.Exists(Folder)) {
				throw new ManagementException("Invalid namespace " + Folder);
			}
		}
	}

	public class ObjectQuery {
		public ObjectQuery(string query) {
			QueryString = query;
		}

		public string QueryString { get; set; }
	}

	public class SelectQuery : ObjectQuery {
		/// <summary>
		/// A bare class name selects all its instances.
		/// </summary>
		public SelectQuery(string queryOrClassName) : base(queryOrClassName.TrimStart().StartsWith("select", StringComparison.OrdinalIgnoreCase) ? queryOrClassName : "SELECT * FROM " + queryOrClassName) {
		}
	}

	public class ManagementObjectSearcher : Component {
		/// <summary>
		/// The grammar covers only SELECT with a property list or *, one class, and a WHERE of
		/// property = value conditions joined by AND. In this stub, other WQL such as OR, LIKE or
		/// comparison operators throws ManagementException, whereas Windows evaluates it.
		/// </summary>
		static readonly Regex SELECT = new Regex(@"^\s*select\s+(?<props>.+?)\s+from\s+(?<cls>\w+)(\s+where\s+(?<where>.+?))?\s*$", RegexOptions.IgnoreCase);
		static readonly Regex CONDITION = new Regex(@"^\s*(?<prop>\w+)\s*=\s*(?:'(?<val>[^']*)'|""(?<val>[^""]*)""|(?<val>\S+))\s*$");
		readonly ManagementScope mScope;
		readonly string mQuery;

		public ManagementObjectSearcher(string scope, string queryString) : this(new ManagementScope(scope), new ObjectQuery(queryString)) {
		}

		public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query) {
			mScope = scope;
			mQuery = query.QueryString;
		}

		public ManagementObjectCollection Get() {
			Match select = SELECT.Match(mQuery);
			if (!select.Success) {
				throw new ManagementException("Invalid query " + mQuery);
			}
			List<Match> conditions = new List<Match>();
			if (select.Groups["where"].Success) {
				foreach (string condition in Regex.Split(select.Groups["where"].Value, @"\s+and\s+", RegexOptions.IgnoreCase)) {
					Match m = CONDITION.Match(condition);
					if (!m.Success) {
						throw new ManagementException("Invalid query " + mQuery);
					}
					conditions.Add(m);
				}
			}
			string props = select.Groups["props"].Value.Trim();
			string[] selected = props == "*" ? null : props.Split(',').Select(p => p.Trim()).ToArray();

			WmiTable table = WmiTable.Load(mScope, select.Groups["cls"].Value);
			List<ManagementObject> found = new List<ManagementObject>();
			for (int row = 0; row < table.Rows.Count; row++) {
				ManagementObject mo = new ManagementObject(table, row);
				if (conditions.All(c => string.Equals(Convert.ToString(mo[c.Groups["prop"].Value], CultureInfo.InvariantCulture), c.Groups["val"].Value, StringComparison.OrdinalIgnoreCase))) {
					if (selected != null) {
						mo.Project(selected);
					}
					found.Add(mo);
				}
			}
			return new ManagementObjectCollection(found);
		}
	}

	public class ManagementObjectCollection : IEnumerable, IDisposable {
		readonly List<ManagementObject> mObjects;

		internal ManagementObjectCollection(List<ManagementObject> objects) {
			mObjects = objects;
		}

		public int Count {
			get { return mObjects.Count; }
		}

		public ManagementObjectEnumerator GetEnumerator() {
			return new ManagementObjectEnumerator(mObjects);
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		/// <summary>
		/// Does nothing in this stub; in System.Management, disposing the collection releases the
		/// underlying WMI objects.
		/// </summary>
		public void Dispose() {
		}

		public class ManagementObjectEnumerator : IEnumerator, IDisposable {
			readonly List<ManagementObject> mObjects;
			int mIndex = -1;

			internal ManagementObjectEnumerator(List<ManagementObject> objects) {
				mObjects = objects;
			}

			public ManagementBaseObject Current {
				get { return mObjects[mIndex]; }
			}

			object IEnumerator.Current {
				get { return Current; }
			}

			public bool MoveNext() {
				return ++mIndex < mObjects.Count;
			}

			public void Reset() {
				mIndex = -1;
			}

			public void Dispose() {
			}
		}
	}

	public class ManagementBaseObject : Component {
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		public object this[string propertyName] {
			get {
				object value;
				if (!Values.TryGetValue(propertyName, out value)) {
					throw new ManagementException("Not found " + propertyName);
				}
				return value;
			}
			set { Values[propertyName] = value; }
		}
	}

	public class ManagementObject : ManagementBaseObject {
		readonly WmiTable mTable;
		readonly int mRow;
		readonly object[] mOriginal;

		internal ManagementObject(WmiTable table, int row) {
			mTable = table;
			mRow = row;
			mOriginal = table.Rows[row];
			for (int i = 0; i < table.Names.Length; i++) {
				Values[table.Names[i]] = table.Rows[row][i];
			}
		}

		internal void Project(string[] selected) {
			foreach (string name in Values.Keys.ToArray()) {
				if (!selected.Contains(name, StringComparer.OrdinalIgnoreCase)) {
					Values.Remove(name);
				}
			}
		}

		public ManagementPath Put() {
			mTable.Put(mRow, Values);
			// Writes the row back into the class file and returns an empty path, whereas
			// System.Management returns the path of the stored instance.
			return new ManagementPath();
		}

		public ManagementBaseObject GetMethodParameters(string methodName) {
			mTable.Method(methodName);
			// Only checks that the method is listed and returns an empty object on which any
			// property can be set. System.Management returns an object holding the method's
			// declared in-parameters.
			return new ManagementBaseObject();
		}

		public object InvokeMethod(string methodName, object[] args) {
			InvokeMethod(methodName, null, null);
			// The arguments are ignored and 0 is always returned, whereas System.Management passes
			// them to the method and returns its return value.
			return 0u;
		}

		/// <summary>
		/// Operations of a .methods line on the EC image: "ecread base" returns Data = {flag, EC[base +
		/// sub], EC[base + sub + 1], ...}, "ecwrite base" sets EC[base + sub] to the first data byte;
		/// the input package is Data = {sub, data...}. "delete" removes this instance.
		/// </summary>
		public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options) {
			// The options argument is ignored in this stub.
			string[] method = mTable.Method(methodName);
			ManagementBaseObject outParameters = new ManagementBaseObject();
			if (method[1] == "delete") {
				mTable.Delete(mOriginal);
				return outParameters;
			}
			byte[] input = (byte[])inParameters["Data"];
			byte[] output = new byte[input.Length];
			int address = int.Parse(method[2], NumberStyles.HexNumber) + input[0];
			using (FileStream ec = new FileStream(Path.Combine(mTable.Machine, "ec.bin"), FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite)) {
				if (address < ec.Length) {
					ec.Position = address;
					if (method[1] == "ecread") {
						ec.Read(output, 1, output.Length - 1);
					} else {
						ec.WriteByte(input[1]);
					}
					output[0] = 1;
				}
			}
			outParameters["Data"] = output;
			return outParameters;
		}
	}

	/// <summary>
	/// One class file: a header of name:type columns, then one tab-separated line per instance.
	/// </summary>
	class WmiTable {
		static readonly Dictionary<string, Type> TYPES = new Dictionary<string, Type> {
			{ "string", typeof(string) }, { "boolean", typeof(bool) }, { "uint8", typeof(byte) }, { "uint16", typeof(ushort) },
			{ "uint32", typeof(uint) }, { "sint32", typeof(int) }, { "uint64", typeof(ulong) }
		};
		internal string Machine = Environment.GetEnvironmentVariable("PELRAVEL_MACHINE");
		internal string File;
		internal string Header;
		internal string[] Names;
		internal Type[] Types;
		internal List<object[]> Rows = new List<object[]>();

		internal static WmiTable Load(ManagementScope scope, string className) {
			string file = Directory.Exists(scope.Folder) ? Directory.GetFiles(scope.Folder, "*.tsv").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Equals(className, StringComparison.OrdinalIgnoreCase)) : null;
			if (file == null) {
				throw new ManagementException("Invalid class " + className);
			}
			return LoadFile(file);
		}

		static WmiTable LoadFile(string file) {
			WmiTable table = new WmiTable();
			table.File = file;
			string[] lines = System.IO.File.ReadAllLines(file);
			table.Header = lines[0];
			string[][] header = lines[0].Split('\t').Select(h => h.Split(':')).ToArray();
			table.Names = header.Select(h => h[0]).ToArray();
			table.Types = header.Select(h => TYPES[h[1]]).ToArray();
			foreach (string line in lines.Skip(1).Where(l => l.Length > 0)) {
				table.Rows.Add(line.Split('\t').Select((c, i) => c.Length == 0 ? null : Convert.ChangeType(c, table.Types[i], CultureInfo.InvariantCulture)).ToArray());
			}
			return table;
		}

		internal void Put(int row, Dictionary<string, object> values) {
			WmiTable current = LoadFile(File);
			for (int i = 0; i < Names.Length; i++) {
				if (values.ContainsKey(Names[i])) {
					current.Rows[row][i] = values[Names[i]] == null ? null : Convert.ChangeType(values[Names[i]], Types[i], CultureInfo.InvariantCulture);
				}
			}
			current.Save();
		}

		/// <summary>
		/// Found by its values, as rows before it may have gone since it was read.
		/// </summary>
		internal void Delete(object[] original) {
			WmiTable current = LoadFile(File);
			current.Rows.RemoveAll(r => r.SequenceEqual(original));
			current.Save();
		}

		internal string[] Method(string methodName) {
			string methods = Path.ChangeExtension(File, ".methods");
			string[] method = System.IO.File.Exists(methods) ? System.IO.File.ReadAllLines(methods).Select(l => l.Split('\t')).FirstOrDefault(m => m[0] == methodName) : null;
			if (method == null) {
				throw new ManagementException("Invalid method " + methodName);
			}
			return method;
		}

		void Save() {
			IEnumerable<string> rows = Rows.Select(r => string.Join("\t", r.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture))));
			System.IO.File.WriteAllLines(File, new[] { Header }.Concat(rows));
		}
	}
}
