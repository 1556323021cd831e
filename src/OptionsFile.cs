/*
 * Keeps named settings in a file and reloads them whenever that file changes on disk. The base
 * constructor creates an empty file when none exists, then starts a watcher whose Changed event
 * calls LoadAllOptions, retrying when that throws. The XML subclass writes an empty options root
 * into a zero-length file, and each load or save opens and parses the whole file afresh, so
 * nothing is cached between calls. Typed overloads go through the string form: int and bool values
 * are written with ToString and read back with TryParse.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml;

namespace branelor
{
	public abstract class OptionsFile
	{
		public OptionsFile(string file)
		{
			this.optionsFile = file;

			if (!File.Exists(file))
			{
				// auto-create options file
				var f = File.Create(file);
				f.Close();
			}

			// The watcher gets an absolute path, while optionsFile and FullPath keep the name
			// exactly as passed in.
			string path;
			// Relative names are resolved against the current directory, where the file itself is
			// created and read.
			if (PathUtils.IsWellFormedAbsolutePath(file))
				path = file;
			else
				path = Path.Combine(Environment.CurrentDirectory, file);

			this.fileWatcher = new FileWatcher(path);
			this.fileWatcher.Changed += fileWatcher_Changed;
			this.fileWatcher.Enabled = true;
		}

		public abstract void SaveAllOptions();
		public abstract void LoadAllOptions();
		public abstract bool LoadOption(string optionName, out string value);
		public abstract bool LoadOption(string optionName, out int value);
		public abstract bool LoadOption(string optionName, out bool value);
		public abstract void SaveOption(string optionName, string newValue, string comment = "");
		public abstract void SaveOption(string optionName, int newValue, string comment = "");
		public abstract void SaveOption(string optionName, bool newValue, string comment = "");

		public string FullPath => optionsFile;

		protected virtual void fileWatcher_Changed(object sender, EventArgs e)
		{
			var numTries = 0;
			// Any exception from LoadAllOptions is swallowed and followed by a 250 ms pause, so
			// there are at most ten tries over about 2.5 seconds, after which that change goes
			// unhandled without an error.
			while (numTries < 10)
			{
				try {
					LoadAllOptions();
					break;
				}
				catch { Thread.Sleep(250); }
				numTries++;
			}
		}

		public bool FileWatcherEnabled {
			get { return fileWatcher.Enabled; }
			set { fileWatcher.Enabled = value; }
		}

		string optionsFile;
		FileWatcher fileWatcher;
	}

	public abstract class XmlOptionsFile : OptionsFile
	{
		const string RootNodeName = "options";

		public XmlOptionsFile(string fullPath)
			: base(fullPath)
		{
			// The base constructor has already created the file, so here it exists and can at most
			// be empty.
			ensureRootElement();
		}

		public override bool LoadOption(string optionName, out string value)
		{
			XmlDocument xml; XmlNode node;
			return loadOption(optionName, out value, out xml, out node);
		}

		public override bool LoadOption(string optionName, out int value)
		{
			var ret = false;
			value = default(int);
			string str;
			// A missing option and an unparsable value both give false with value 0; for example
			// "12" yields 12 and true, while "abc" yields 0 and false.
			if (LoadOption(optionName, out str))
				ret = int.TryParse(str, out value);
			return ret;
		}

		public override bool LoadOption(string optionName, out bool value)
		{
			var ret = false;
			value = default(bool);
			string str;
			if (LoadOption(optionName, out str))
				ret = bool.TryParse(str, out value);
			return ret;
		}

		public override void SaveOption(string optionName, string newValue, string comment = "")
		{
			XmlDocument xmlDoc; XmlNode optNode; string oldValue;
			// When the option exists, the same parsed document is edited and saved, so only that
			// node's text changes.
			if (loadOption(optionName, out oldValue, out xmlDoc, out optNode)) {
				// option exists: replace value
				optNode.InnerText = newValue;
				xmlDoc.Save(FullPath);
			} else {
				// option doesn't exist: append to root node
				xmlDoc = new XmlDocument();
				xmlDoc.Load(FullPath);
				XmlNode root = xmlDoc.DocumentElement;
				XmlElement opt = xmlDoc.CreateElement(optionName);
				opt.InnerText = newValue;
				XmlNode newElem = root.AppendChild(opt);
				// The comment node goes directly before the new element, so it appears above it in
				// the saved file; an empty comment string adds nothing.
				if (comment != "") { // create comment node if specified
					XmlComment optComment = xmlDoc.CreateComment(comment);
					root.InsertBefore(optComment, newElem);
				}
				xmlDoc.Save(FullPath);
			}
		}

		public override void SaveOption(string optionName, int newValue, string comment = "")
		{
			SaveOption(optionName, newValue.ToString(), comment);
		}

		public override void SaveOption(string optionName, bool newValue, string comment = "")
		{
			SaveOption(optionName, newValue.ToString(), comment);
		}

		bool loadOption(string optionName, out string value, out XmlDocument xmlDoc, out XmlNode node)
		{
			var ret = false;
			xmlDoc = new XmlDocument();
			xmlDoc.Load(FullPath);
			// The name becomes an XPath step under the options root, so only direct children of
			// the root match, and with duplicate elements the first one wins.
			node = xmlDoc.SelectSingleNode(RootNodeName + "/" + optionName);
			if (node != null) {
				value = node.InnerText;
				ret = true;
			} else {
				value = "";
			}
			return ret;
		}

		void ensureRootElement()
		{
			// Only a zero-length file gets the root element; a file with any content, even content
			// that is not XML, is left untouched.
			if (new FileInfo(FullPath).Length == 0) {
				// if file is empty, create root element
				File.WriteAllText(FullPath, 
					"<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n<options>\r\n</options>");
			}
		}
	}
}
