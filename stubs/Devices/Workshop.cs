// Stand-in device code: the set of simulated devices a host starts with (DroidHost, tests).
using System.IO;
using System.Linq;

namespace Devices
{
    public static class Workshop
    {
        /// <summary>
        /// One OptiStick Smart in range, locked, with its factory PIN, cabled to one drive per drive
        /// definition file in the folder (*.ddfs signed or *.xml plain; addresses 1, 2, ...; each at
        /// the first rating code of its file), and with its E and P data sets copied from the first
        /// drive of each kind. The stick's tag is what the phone reads when held to it.
        /// </summary>
        public static OptiStickSmart Create(string definitionFolder)
        {
            var stick = new OptiStickSmart("My OptiStick", new byte[] { 0x00, 0x1E, 0xC0, 0x4A, 0x7B, 0x21 }, 0x0000_0031_4159_2653);
            int address = 1;
            foreach (var file in Directory.GetFiles(definitionFolder).Where(f => f.EndsWith(".ddfs") || f.EndsWith(".xml")).OrderBy(f => f))
            {
                var definition = DriveDefinitionFile.Load(file);
                if (definition.RatingCodes.Count == 0) continue;
                var drive = new SimDrive(definition, address, definition.RatingCodes[0], serial: (12034506700 + address).ToString())
                {
                    Name = "Drive " + address
                };
                stick.Drives.Add(drive);
                address++;
            }
            foreach (var first in stick.Drives.GroupBy(d => d.IsEDrive).Select(g => g.First()))
                stick.CopyFromDrive(first);
            Radio.Add(stick);
            return stick;
        }
    }
}
