/*
 * Calls TelneLix's non-public static GetVersionFromXml through reflection and checks that it finds
 * the version and path listed for FluxRevision among the lines of an application list.
 */
using System.Reflection;
using Xunit;

namespace FluxRevision.Tests
{
    /// <summary>
    /// Joins the "program" collection, so it runs one at a time with the other tests there.
    /// </summary>
    [Collection("program")]
    public class UpdateTests
    {
        static bool Read(string[] xml, out double version, out string path)
        {
            // The last two slots receive the out values; Invoke writes them back into args, so
            // they are read afterwards.
            object[] args = { "FluxRevision", xml, 0.0, null };
            bool found = (bool)typeof(TelneLix).GetMethod("GetVersionFromXml", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
            version = (double)args[2];
            path = (string)args[3];
            return found;
        }

        [Fact]
        public void VersionXml_GivesTheVersionAndPathListedForThisProgram()
        {
            double version;
            string path;
            string[] other = { "<applications>", "  <application>", "    <name>FluxManager</name>", "    <version>9.5</version>", "    <path>/downloads/FluxManager.exe</path>", "  </application>" };
            string[] ours = { "  <application>", "    <name>FluxRevision</name>", "    <version>4.2</version>", "    <path>/new/FluxRevision.exe</path>", "  </application>", "</applications>" };
            // A list holding only another program's entry must not count as found.
            Assert.False(Read(other, out version, out path));
            string[] both = new string[other.Length + ours.Length];
            other.CopyTo(both, 0);
            ours.CopyTo(both, other.Length);
            // Our entry comes after another program's, so the match must go by name rather than
            // take the first entry.
            Assert.True(Read(both, out version, out path));
            Assert.Equal(4.2, version);
            Assert.Equal("/new/FluxRevision.exe", path);
        }
    }
}
