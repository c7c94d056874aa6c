/*
 * Patches ModuleInfo.Load with Harmony so that each loaded module XML also records its
 * LoadAfterModules list. The transpiler injects a call to LoadModuleExtension after the
 * instruction sequence that begins with the "Module" string, and passes the method's local 0 as
 * the node. The finalizer names the module alias when loading fails.
 */
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using Fumble;
using Label = System.Reflection.Emit.Label;
using TaleWorlds.Library;

namespace FixedLauncher {
	[HarmonyPatch(typeof(ModuleInfo), nameof(ModuleInfo.Load))]
	public static class ModuleLoadPatch {
		/// <summary>
		/// Maps a module Id to the Ids listed under its LoadAfterModules element.
		/// </summary>
		public static Dictionary<string, List<string>> LoadAfter { get; } = new Dictionary<string,List<string>>();
		

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void LoadModuleExtension(XmlNode xmlNode) {
			var LoadAfterModules = xmlNode.SelectSingleNode("LoadAfterModules")?.SelectNodes("LoadAfterModule");
			if(LoadAfterModules != null) {
				var ModuleId = xmlNode.SelectSingleNode("Id")!.Attributes!["value"]!.InnerText;
				// Only the first registration for each Id is kept, and a later load of the same Id
				// is ignored.
				if(!LoadAfter.ContainsKey(ModuleId)) {
					List<string> l = new List<string>();
					for(int i=0; i<LoadAfterModules.Count; ++i) {
						l.Add(LoadAfterModules[i]!.Attributes!["Id"]!.InnerText);
					}
					LoadAfter.Add(ModuleId, l);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instr) {
			MethodInfo loadModuleExtension = AccessTools.Method(typeof(ModuleLoadPatch), nameof(LoadModuleExtension));
			// Matches three consecutive instructions, the first of which has the string operand
			// "Module".
			return instr.ReplaceMatchingSequence(new Predicate<CodeInstruction>[] {
				o => (o.operand as string) == "Module",
				o => true,
				o => true,
			}, i => i.Concat(new CodeInstruction [] {
				new CodeInstruction(OpCodes.Ldloc_0),
				new CodeInstruction(OpCodes.Call, loadModuleExtension) //load loadAfterModules
			}));
		}

		public static void Finalizer(string alias, Exception? __exception) {
			// A finalizer runs whether or not Load threw, so the message shows only when an
			// exception arrives.
			if(__exception != null) {
				MessageBox.Show("Failed to load module info in \\Modules\\"+alias+"\\. This prevents the launcher to start. Remove this module and report it to that mod's author.", "Failed to load module");
			}
		}
	}
}
