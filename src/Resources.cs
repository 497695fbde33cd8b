// The script's two sounds, embedded in RussianRoulette.dll from Resources\. Both WAV files are placeholders
// for the missing art: short and silent.
using System.IO;

namespace RussianRoulette
{
    internal class Resources
    {
        internal static Stream spinchamber
        {
            get { return typeof(Resources).Assembly.GetManifestResourceStream("RussianRoulette.Resources.spinchamber.wav"); }
        }

        internal static Stream emptychamber
        {
            get { return typeof(Resources).Assembly.GetManifestResourceStream("RussianRoulette.Resources.emptychamber.wav"); }
        }
    }
}
