// Stand-in for HarmonyX's calls that Lib.Harmony lacks; Lib.Harmony does the patching.
using System.Reflection;

namespace HarmonyLib
{
    public static class HarmonyXExtensions
    {
        extension(Harmony harmony)
        {
            public static Harmony CreateAndPatchAll(Assembly assembly, string harmonyInstanceId)
            {
                var created = new Harmony(harmonyInstanceId);
                created.PatchAll(assembly);
                return created;
            }

            public void UnpatchSelf()
            {
                harmony.UnpatchAll(harmony.Id);
            }
        }
    }
}
