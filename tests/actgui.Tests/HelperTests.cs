using System.Collections.Generic;
using System.IO;
using CCSharpUtils.Infrastructure;
using Xunit;

namespace actgui.Tests
{
    public class HelperTests
    {
        [Fact]
        public void DriverInformationComparesNamesThenNumericVersions()
        {
            var older = new DriverInformation("Audio", "9.5", "oem1.inf");

            Assert.Equal(new DriverInformation("Audio", "9.5", "oem2.inf"), older);
            Assert.Single(new HashSet<DriverInformation> { older, new DriverInformation("Audio", "9.5", "oem2.inf") });
            Assert.True(new DriverInformation("Audio", "10.0").CompareTo(older) > 0);
            Assert.True(new DriverInformation("Bluetooth", "1.0").CompareTo(older) > 0);
        }

        [Fact]
        public void UsbDataSizeIsInBinaryGigabytes()
        {
            Assert.Equal(14.5, new UsbData(1, "Stick", 15569256448UL, "E:", "USB").DeviceSize);
        }

        [Fact]
        public void UtilityCopiesFoldersAndStripsWhitespaceOutsideQuotes()
        {
            var source = TestFiles.NewFolder();
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            TestFiles.Write(Path.Combine(source, "sub"), "a.txt", "a");
            var target = Path.Combine(TestFiles.NewFolder(), "copy");

            Utility.CopyFolder(source, target, true);

            Assert.Equal("a", File.ReadAllText(Path.Combine(target, "sub", "a.txt")));
            Assert.Equal("{\"a b\":[1,2]}", Utility.RemoveWhitespaceOutsideQuotes("{ \"a b\" :\n [1, 2] }"));
        }
    }
}
