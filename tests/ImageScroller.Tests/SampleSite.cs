using System.IO;

namespace ImageScroller.Tests
{
    /// <summary>
    /// Reads the program's own sample site (002_ScrollOffsetBinding/web/ClientBin) where it lies in
    /// the checkout, found by walking up from the test assembly.
    /// </summary>
    internal static class SampleSite
    {
        public static readonly string ClientBin = FindClientBin();

        public static string Read(string relativePath)
        {
            return File.ReadAllText(Path.Combine(ClientBin, relativePath));
        }

        private static string FindClientBin()
        {
            for (var dir = new DirectoryInfo(System.AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "002_ScrollOffsetBinding", "web", "ClientBin");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }

            throw new DirectoryNotFoundException("002_ScrollOffsetBinding/web/ClientBin not found above the test assembly.");
        }
    }
}
