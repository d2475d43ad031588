// Stand-in for XNA on the phone (Microsoft.Xna.Framework, Microsoft.Xna.Framework.Audio): content files beside the app, sounds printed.
using System;
using System.IO;
using System.Linq;

namespace Microsoft.Xna.Framework
{
    public static class TitleContainer
    {
        /// <summary>Opens a content file of the app: looked up beside the running program, then beside each loaded assembly.</summary>
        public static Stream OpenStream(string name)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            string relative = name.Replace('\\', '/').TrimStart('/');
            var dirs = new[] { AppContext.BaseDirectory }.Concat(
                AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && a.Location != "").Select(a => Path.GetDirectoryName(a.Location)));
            foreach (string dir in dirs.Distinct())
            {
                string path = Path.Combine(dir, relative);
                if (File.Exists(path)) return File.OpenRead(path);
            }
            throw new FileNotFoundException("Content file not found: " + name, name);
        }
    }

    public static class FrameworkDispatcher
    {
        /// <summary>Pumps XNA's audio on the phone; nothing to pump here.</summary>
        public static void Update() { }
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    public sealed class SoundEffect
    {
        private readonly string name;

        private SoundEffect(string name) { this.name = name; }

        /// <summary>Reads the whole wave stream (it must be readable), as the phone does.</summary>
        public static SoundEffect FromStream(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            stream.CopyTo(Stream.Null);
            return new SoundEffect(stream is FileStream f ? Path.GetFileName(f.Name) : "");
        }

        /// <summary>Prints `[Sound] played NAME`.</summary>
        public void Play() => Console.Out.WriteLine(("[Sound] played " + name).TrimEnd());
    }
}
