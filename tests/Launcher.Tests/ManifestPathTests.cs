/*
 * Checks that ManifestPath.TryResolve accepts a forward-slash path under the install root and
 * rejects parent escapes, rooted paths, backslashes, invalid characters, empty input and a sibling
 * folder whose name begins with the root's name.
 */
using Launcher.Core.Patching;

namespace Launcher.Tests;

public class ManifestPathTests
{
    [Theory]
    [InlineData("Data/common.MPQ", true)]
    [InlineData("../outside.exe", false)]
    [InlineData("Data/../../outside.exe", false)]
    [InlineData("/etc/passwd", false)]
    [InlineData("Data\\common.MPQ", false)]
    [InlineData("Data/bad|name", false)]
    [InlineData("", false)]
    public void Only_paths_inside_the_install_folder_resolve(string relative, bool resolves)
    {
        var root = Path.Combine(Path.GetTempPath(), "Game");

        Assert.Equal(resolves, ManifestPath.TryResolve(root, relative, out var full));
        if (resolves)
        {
            Assert.Equal(Path.Combine(root, "Data", "common.MPQ"), full);
        }
    }

    [Fact]
    public void A_sibling_folder_with_the_same_prefix_does_not_pass()
    {
        var root = Path.Combine(Path.GetTempPath(), "Game");

        // Its text begins with the root's text, so only a comparison of whole folder names rejects
        // it.
        Assert.False(ManifestPath.TryResolve(root, "../Game2/x.dll", out _));
    }
}
