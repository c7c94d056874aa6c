/*
 * Runs the patched loader once on the stub modules, then checks the load-after lists that
 * ModuleLoadPatch records and the message window expected when a malformed SubModule.xml fails to
 * load.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml;
using TaleWorlds.Library;
using Xunit;

namespace FixedLauncher.Tests {
	public class ModuleLoadPatchTests {
		// Harmony patches are per process: Program.Main runs once, on stubs/Modules.
		static ModuleLoadPatchTests() {
			// Four levels up from the test output folder, so the loader's relative Modules path
			// resolves inside stubs.
			Directory.SetCurrentDirectory("../../../../stubs");
			Program.Main();
		}

		[Fact]
		public void MainRecordsEachModulesFirstListInOrder() {
			XmlDocument document = new XmlDocument();
			document.LoadXml("<Module><Id value='Sample'/><LoadAfterModules/></Module>");
			// An empty second list for Sample is expected to leave the list recorded during Main
			// in place.
			ModuleLoadPatch.LoadModuleExtension(document.DocumentElement);
			Assert.Equal(new[] {"Native", "Multiplayer"}, ModuleLoadPatch.LoadAfter["Sample"]);
			Assert.False(ModuleLoadPatch.LoadAfter.ContainsKey("Native"));
		}

		[Fact]
		public void MalformedModuleShowsTheMessage() {
			string folder = Directory.CreateDirectory(Path.GetTempPath() + "Broken").FullName;
			File.WriteAllText(folder + "/SubModule.xml", "<Module>");
			string caption = null;
			// This Windows Forms timer ticks inside the modal window's message loop, so it can
			// read the caption and close the window, letting Load return.
			Timer timer = new Timer();
			timer.Tick += (s, e) => {
				timer.Stop();
				caption = Application.OpenForms[0].Text;
				Application.OpenForms[0].Close();
			};
			timer.Start();
			// Because the folder path is rooted, Path.Combine drops the Modules prefix and reads
			// the temporary file.
			Assert.ThrowsAny<XmlException>(() => new ModuleInfo().Load(folder));
			Assert.Equal("Failed to load module", caption);
		}
	}
}
