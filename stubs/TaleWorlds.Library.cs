// Plain stand-in for the game's own TaleWorlds.Library: only the module loader that the patch targets.
using System;
using System.IO;
using System.Xml;

namespace TaleWorlds.Library {
	public class ModuleInfo {
		public string Id;

		public void Load(string alias) {
			XmlNode xmlNode; // local 0
			XmlDocument document = new XmlDocument();
			document.Load(Path.Combine("Modules", alias, "SubModule.xml"));
			xmlNode = document.SelectSingleNode("Module");
			Id = xmlNode.SelectSingleNode("Id").Attributes["value"].InnerText;
		}

		// The launcher's start: loads and lists every module.
		public static void LoadModules() {
			foreach(string folder in Directory.GetDirectories("Modules")) {
				ModuleInfo module = new ModuleInfo();
				module.Load(Path.GetFileName(folder));
				Console.WriteLine(module.Id);
			}
		}
	}
}
