/*
 * Runs the built example as a separate `dotnet` process against a fresh temporary project folder,
 * one folder per test, and checks both what it prints and the files it leaves behind. Each test
 * builds its folder with `Project`, or with `Materials`, which loads a material JSON from the test
 * output directory and overwrites every material's values, queue and keywords first. `Run` passes
 * the project path and the test's arguments to the example and returns its whole standard output.
 * `Frame` then cuts that output into the blocks that follow each "== frame " header, so an
 * assertion can target one screen.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// Each test writes a small Unity project folder and runs the built example on it as its own process, as
/// Unity reloads scripts, then looks at the files it leaves and the screen it prints.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Every property starts as a four-component vector, so each drawer test can see which
    /// components the example writes and which it keeps.
    /// </summary>
    private const string DrawerValues = @"{ ""_Offset"": [1, 2, 3, 4], ""_Dir"": [1, 2, 3, 4], ""_Remap"": [0.2, 0.4, 3, 4] }";

    [Fact]
    public void Vector2DrawerStoresXYAndKeepsZW()
    {
        string output = Run(Materials("drawers.json", DrawerValues), "material", "drawers.json", "Offset=5,6");
        // Only x and y are given, so z and w (3, 4) must survive unchanged.
        Assert.Contains("_Offset = 5,6,3,4", output);
    }

    [Fact]
    public void Vector3DrawerStoresXYZAndZeroW()
    {
        string output = Run(Materials("drawers.json", DrawerValues), "material", "drawers.json", "Direction=5,6,7");
        // Three components are given, and w is expected to become 0 rather than keep its 4.
        Assert.Contains("_Dir = 5,6,7,0", output);
    }

    [Fact]
    public void RemapSlidersHoldsTheRangeIn0To1AndPutsTheWidthsBack()
    {
        // The second value pair lies outside 0..1 and is expected to be clamped.
        string output = Run(Materials("drawers.json", DrawerValues), "material", "drawers.json", "Remap=0.1,0.9", "Remap=-1,2");
        Assert.Contains("MinMaxSlider \"Remap\" = 0.1,0.9", Frame(output, 1));
        // -1,2 ends up as 0,1, while the unused z and w (3, 4) are kept.
        Assert.Contains("_Remap = 0,1,3,4", output);
        // "labelWidth" must not show up anywhere in the output.
        Assert.DoesNotContain("labelWidth", output);
    }

    [Fact]
    public void MirrorGuiDrawsTheBackgroundOptionsAndTheCutoutPreset()
    {
        // Materials gives the first material the first JSON and every later one the second, so
        // only the second material has _CustomProbeBoundsMax.
        string project = Materials("mirror.json", @"{ ""_CustomProbeBoundsMin"": [-1, -1, -1, 7], ""_Cutoff"": 0.3 }",
            @"{ ""_CustomProbeBoundsMin"": [-1, -1, -1, 7], ""_CustomProbeBoundsMax"": [5, 5, 5, 5], ""_Cutoff"": 0.3 }");
        string output = Run(project, "material", "mirror.json", "Cull=2", "Blend Transparent Pixels=3", "Bounds Min=2,3,4", "Render Type=1");
        Assert.DoesNotContain("Roughness", Frame(output, 1));
        // The new x, y and z replace the old ones, and the original w of 7 is kept.
        Assert.Contains("_CustomProbeBoundsMin = 2,3,4,7", output);
        // The Render Type preset is expected to apply to both materials, replacing the queue of
        // 1000 and the _ALPHATOMASK_ON keyword that Materials set.
        Assert.Contains("material \"Mirror\": renderQueue 2450, keywords [_ALPHATEST_ON]", output);
        Assert.Contains("material \"Glass\": renderQueue 2450, keywords [_ALPHATEST_ON]", output);
        Assert.Contains("_CustomProbeBoundsMax = 5,5,5,5", output);
        // The two-space indent and the newline check that these properties are printed one after
        // the other in this order.
        Assert.Contains("  _AlphaClip = 1\n  _Cutoff = 0.5", output);
        // Exactly two Render Queue fields are expected in frame 5.
        Assert.Equal(2, Frame(output, 5).Split('\n').Count(line => line.Contains("IntField \"Render Queue\"")));
    }

    [Theory]
    [InlineData("0", "renderQueue 2000, keywords []", "_ZWrite = 1", "_SrcBlend = 1\n  _DstBlend = 0\n  _SrcBlendAlpha = 1\n  _DstBlendAlpha = 0")]
    [InlineData("2", "renderQueue 3000, keywords []", "_ZWrite = 0", "_SrcBlend = 5\n  _DstBlend = 10\n  _SrcBlendAlpha = 8\n  _DstBlendAlpha = 1")]
    public void MirrorGuiPresetsSetQueueDepthAndBlend(string renderType, string queue, string zWrite, string blend)
    {
        // Starts from values the presets must overwrite: ZWrite and ZTest of 7, and clip and
        // alpha-to-mask both on.
        string values = @"{ ""_BlendMode"": 3, ""_ZWrite"": 7, ""_ZTest"": 7, ""_AlphaClip"": 1, ""_AlphaToMask"": 1 }";
        string output = Run(Materials("mirror.json", values), "material", "mirror.json", "Render Type=" + renderType);
        Assert.Contains("material \"Mirror\": " + queue, output);
        // A single Contains over consecutive indented lines checks both the values and the order
        // in which the properties are printed.
        Assert.Contains(zWrite + "\n  _ZTest = 4\n  " + blend + "\n  _AlphaClip = 0", output);
        Assert.Contains("_AlphaToMask = 0", output);
    }

    [Fact]
    public void MirrorGuiCustomAlphaToMaskForcesClipAndClipOffClearsIt()
    {
        string values = @"{ ""_BlendMode"": 3, ""_AlphaClip"": 1, ""_Cutoff"": 0.3 }";
        // Alpha Clip is set to 2 and then back to 0, with Alpha To Mask turned on in between.
        string output = Run(Materials("mirror.json", values), "material", "mirror.json", "Alpha Clip=2", "Alpha To Mask=1", "Alpha Clip=0");
        Assert.Contains("FloatField \"Cutoff\" = 0.3", Frame(output, 1));
        // After the change to 2, the Cutoff field is expected to leave the screen.
        Assert.DoesNotContain("Cutoff", Frame(output, 2));
        Assert.DoesNotContain("Alpha To Mask", Frame(output, 4));
        // Switching clip off is expected to reset the cutoff from 0.3 to 0.5 and clear
        // alpha-to-mask, even though it was just turned on.
        Assert.Contains("  _AlphaClip = 0\n  _Cutoff = 0.5\n  _AlphaToMask = 0", output);
    }

    /// <summary>
    /// Gives the asmdef folder a script directly inside it, one in a subfolder under another
    /// namespace, and one outside it in Assets/Other, so the tests can check how far a rename
    /// reaches.
    /// </summary>
    private static string GameProject() => Project(
        ("Assets/Game/Game.asmdef", "{\n  \"name\": \"OldGame\",\n  \"rootNamespace\": \"OldGame\"\n}"),
        ("Assets/Game/Player.cs", "namespace OldGame.Core\n{\n    public class Player { }\n}\n"),
        ("Assets/Game/Sub/Helper.cs", "namespace OldGame.Util { public class Helper { } }\n"),
        ("Assets/Other/Enemy.cs", "namespace OldGame.Core { public class Enemy { } }\n"),
        ("Assets/Game/NamespaceHelper.asset", "NamespaceHelper"));

    [Fact]
    public void NamespaceHelperRenamesTheAsmdefAndEveryScriptWithBackups()
    {
        string project = GameProject();
        // The asset is deleted so that the example's create command has to make it again.
        File.Delete(Path.Combine(project, "Assets/Game/NamespaceHelper.asset"));
        Directory.CreateDirectory(Path.Combine(project, "Assets/Game/Tools"));
        File.WriteAllText(Path.Combine(project, "Assets/Game/Tools/Helper.cs"), "namespace OldGame.Tools { }\n");
        Assert.Contains("created Assets/Game/NamespaceHelper.asset", Run(project, "create", "- Community Modules/NamespaceHelper", "Assets/Game"));
        // Reads the .meta file's text after the create run, so the test can later compare it byte
        // for byte.
        string guid = File.ReadAllText(Path.Combine(project, "Assets/Game/Game.asmdef.meta"));

        // The label itself ends in a colon, which is why the argument reads "Namespace:=".
        string output = Run(project, "inspect", "Assets/Game/NamespaceHelper.asset", "Namespace:= 1My-Game..2Core.", "Rename All");

        // The typed text is expected to come back as "MyGame.Core": digits at the start of
        // segments, the dash, the empty segment and the trailing dot are all dropped.
        Assert.Contains("TextField \"Namespace:\" = \"MyGame.Core\"", Frame(output, 2));
        Assert.DoesNotContain("[Error]", output);
        string game = Path.Combine(project, "Assets/Game");
        Assert.False(File.Exists(Path.Combine(game, "Game.asmdef")));
        Assert.Contains("\"rootNamespace\": \"MyGame.Core\"", File.ReadAllText(Path.Combine(game, "MyGame.Core.asmdef")));
        Assert.Equal(guid, File.ReadAllText(Path.Combine(game, "MyGame.Core.asmdef.meta")));
        // Player.cs keeps its newline layout and gets only the new namespace.
        Assert.StartsWith("namespace MyGame.Core\n", File.ReadAllText(Path.Combine(game, "Player.cs")));
        // The script in Sub had OldGame.Util, yet it is expected to get the same single namespace.
        Assert.StartsWith("namespace MyGame.Core {", File.ReadAllText(Path.Combine(game, "Sub/Helper.cs")));
        // Enemy.cs lies outside the asmdef's folder, so it must keep OldGame.Core.
        Assert.StartsWith("namespace OldGame.Core", File.ReadAllText(Path.Combine(project, "Assets/Other/Enemy.cs")));
        var backups = Directory.GetFiles(Path.Combine(game, "#Scripts Backup"), "*.txt").Select(Path.GetFileName).ToArray();
        // The part of each backup name before "._" is the original file name; Helper.cs appears
        // twice because Sub and Tools each hold one.
        Assert.Equal(new[] { "Game.asmdef", "Helper.cs", "Helper.cs", "Player.cs" }, backups.Select(b => b.Split("._")[0]).OrderBy(b => b));
        Assert.Contains(backups, b => File.ReadAllText(Path.Combine(game, "#Scripts Backup", b)).StartsWith("namespace OldGame.Core"));
    }

    [Fact]
    public void NamespaceHelperRenamesTheAsmdefAloneOrOneScript()
    {
        string project = GameProject();
        // The asmdef gets the name "Solo" through one Rename, and then a single script gets
        // One.Two.
        string output = Run(project, "inspect", "Assets/Game/NamespaceHelper.asset", "Assembly Definition Asset", "#8=Solo", "Rename",
            "Assembly Definition Asset", "Scripts", "#12=One.Two", "#13");

        Assert.Contains("ObjectField \"\" = \"Assets/Game/Game.asmdef\"", Frame(output, 1));
        Assert.True(File.Exists(Path.Combine(project, "Assets/Game/Solo.asmdef")));
        Assert.StartsWith("namespace One.Two\n", File.ReadAllText(Path.Combine(project, "Assets/Game/Player.cs")));
        // The Sub script keeps OldGame.Util, which shows that only one script was renamed.
        Assert.StartsWith("namespace OldGame.Util", File.ReadAllText(Path.Combine(project, "Assets/Game/Sub/Helper.cs")));
    }

    [Fact]
    public void NamespaceHelperWarnsWithNoAsmdefOrSeveral()
    {
        // The None folder has no asmdef; Two has one at its own level and another in a subfolder,
        // and together these count as several.
        string project = Project(("Assets/None/NamespaceHelper.asset", "NamespaceHelper"),
            ("Assets/Two/NamespaceHelper.asset", "NamespaceHelper"), ("Assets/Two/A.asmdef", "{ \"name\": \"A\" }"),
            ("Assets/Two/Sub/B.asmdef", "{ \"name\": \"B\" }"));
        Assert.Contains("HelpBox Warning \"No AssemblyDefinition file found", Run(project, "inspect", "Assets/None/NamespaceHelper.asset"));
        Assert.Contains("HelpBox Warning \"More than one AssemblyDefinition found", Run(project, "inspect", "Assets/Two/NamespaceHelper.asset"));
    }

    [Fact]
    public void PluginDescriptorGetsTheScriptsOfItsFolder()
    {
        // C.cs sits outside Assets/Plugin and must not be gathered; the script files can be empty.
        string project = Project(("Assets/Plugin/A.cs", ""), ("Assets/Plugin/Sub/B.cs", ""), ("Assets/Else/C.cs", ""));
        Run(project, "create", "- Community Modules/Plugin Descriptor", "Assets/Plugin");
        string output = Run(project, "inspect", "Assets/Plugin/Plugin Descriptor.asset", "Advanced", "Get Scripts");
        // The list is expected to include the nested Sub/B.cs, in path order, and the trailing
        // newline shows it is the whole field.
        Assert.Contains("Field \"Scripts\" = [Assets/Plugin/A.cs, Assets/Plugin/Sub/B.cs]\n", Frame(output, 3));
    }

    [Fact]
    public void PluginDescriptorResetsAMalformedVersionAndDate()
    {
        string project = Project(("Assets/Plugin/Plugin Descriptor.asset", "PluginDescriptor"));
        // A version with a suffix and a date written with dashes are both expected to be rejected;
        // the last version has a two-digit part and is expected to be accepted.
        string output = Run(project, "inspect", "Assets/Plugin/Plugin Descriptor.asset", "Version=1.0-beta", "DateVersion=31-12-2026", "Version=1.2.10");
        Assert.Contains("TextField \"Version\" = \"1.0.0\"", Frame(output, 2));
        // The reset date is compared against today's date in day/month/year form, as taken when
        // the assertion runs.
        Assert.Contains($"TextField \"DateVersion\" = \"{DateTime.Now:dd/MM/yyyy}\"", Frame(output, 3));
        Assert.Contains("TextField \"Version\" = \"1.2.10\"", Frame(output, 4));
    }

    [Fact]
    public void NetworkSetupAddsItsAssemblyOnceAndRunsTheWeaver()
    {
        // TickRate is an extra key that the example does not touch, so it shows whether the rest
        // of the config survives when the file is written.
        string project = Project(("Assets/NetworkProjectConfig.fusion", "{ \"Version\": \"2.0\", \"AssembliesToWeave\": [ \"Game\" ], \"TickRate\": 60 }"));
        string config = Path.Combine(project, "Assets/NetworkProjectConfig.fusion");

        // No arguments: the check on load alone is expected to add the assembly and run the
        // weaver.
        string output = Run(project);
        Assert.Contains("Added 'RaldaVio.Network' to AssembliesToWeave", output);
        Assert.Contains("[Fusion] Weaving assemblies: Game, RaldaVio.Network", output);
        string written = File.ReadAllText(config);
        Assert.Contains("\"TickRate\": 60", written);

        // A second run on the same project must find the assembly already listed.
        output = Run(project, "menu", "Community/Setup Debug Networking");
        // The run is expected to print "Setup is correct." on exactly two lines.
        Assert.Equal(2, output.Split('\n').Count(line => line.Contains("Setup is correct.")));
        Assert.DoesNotContain("Weaving", output);
        // The config file must be byte-for-byte the same as after the first run.
        Assert.Equal(written, File.ReadAllText(config));
    }

    [Fact]
    public void NetworkSetupWarnsWithoutAConfig()
    {
        Assert.Contains("[Warning] [NetworkDebugSetup] NetworkProjectConfig.fusion not found.", Run(Project()));
    }

    [Fact]
    public void RuntimeBakedIvyInspectorDrawsNothing()
    {
        // The target is a type name rather than an asset path.
        string output = Run(Project(), "inspect", "Dynamite3D.RealIvy.RuntimeBakedIvy");
        // The output is expected to end right after an empty first frame.
        Assert.EndsWith("== frame 1: (no action)\n", output);
    }

    /// <summary>The lines of frame N on the screen.</summary>
    private static string Frame(string output, int number) =>
        output.Split("== frame ").First(frame => frame.StartsWith(number + ":"));

    /// <summary>
    /// A project holding the example's material FILE, material N with VALUES[N] (the last VALUES for the rest),
    /// queue 1000, keyword _ALPHATOMASK_ON.
    /// </summary>
    private static string Materials(string file, params string[] values)
    {
        // The template is read from the test output directory, not from the project.
        var json = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, file)));
        // Pairs each material with its index, so that it can pick its own entry from values.
        foreach (var (material, i) in json["materials"].Select((m, i) => (m, i)))
        {
            // With two materials and one value, both get values[0]; with no values, the index is
            // -1 and the lookup throws.
            material["values"] = JObject.Parse(values[Math.Min(i, values.Length - 1)]);
            material["renderQueue"] = 1000;
            material["keywords"] = new JArray("_ALPHATOMASK_ON");
        }
        // The edited JSON is written under the same name at the project root, beside Assets rather
        // than inside it.
        return Project((file, json.ToString()));
    }

    /// <summary>A temporary project folder: Assets/ and the given files, by path in the folder.</summary>
    private static string Project(params (string path, string text)[] files)
    {
        // A GUID in "N" form is 32 hex digits, so every test gets its own folder and tests never
        // share state.
        string folder = Path.Combine(Path.GetTempPath(), "project-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(folder, "Assets"));
        foreach (var (path, text) in files)
        {
            // Creates the parent directories of nested paths such as Assets/Game/Sub.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, path)));
            File.WriteAllText(Path.Combine(folder, path), text);
        }
        return folder;
    }

    /// <summary>Runs the built example on PROJECT, as the README's start command does, and returns its screen.</summary>
    private static string Run(string project, params string[] args)
    {
        // Only standard output is captured, so the [Warning] and [Error] checks rely on those
        // lines being printed there.
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, WorkingDirectory = project };
        // ArgumentList passes each argument as it is, so values with spaces, such as menu paths,
        // need no quoting.
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
        start.ArgumentList.Add(project);
        foreach (string arg in args)
            start.ArgumentList.Add(arg);
        using var process = Process.Start(start);
        // Reading to the end before waiting keeps the child process from blocking on a full output
        // pipe.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }
}
