/*
 * Applies all Harmony patches in this assembly before the module loader runs.
 */
using HarmonyLib;
using TaleWorlds.Library;

namespace FixedLauncher {
	public static class Program {
		public static void Main() {
			new Harmony("FixedLauncher").PatchAll();
			ModuleInfo.LoadModules();
		}
	}
}
