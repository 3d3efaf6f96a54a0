using actgui.Kernel.Enumeration;
using actgui.Managers;
using Xunit;

namespace actgui.Tests
{
    public class ActFunctionManagerTests
    {
        [Fact]
        public void RefusedCombinationsReturnMinusOneAndPasswordOnlyChangesGoThrough()
        {
            using var firmware = new Firmware(state => state["interfaceVersion"] = "3.0");
            var manager = new ActFunctionManager();
            const ESettingPasswordType skip = ESettingPasswordType.Skip;

            Assert.Equal(-1, manager.UpdateAllSetting(false, null, skip, "", "", ESettingSigningKeyType.Add, "", "", ""));
            Assert.Equal(-1, manager.UpdateAllSetting(false, null, skip, "", "", ESettingSigningKeyType.Skip, "", "", ""));
            Assert.Equal(-1, manager.UpdateAllSetting(false, null, ESettingPasswordType.New, "", "", ESettingSigningKeyType.Skip, "", "", ""));
            Assert.Equal(0, manager.UpdateAllSetting(false, null, ESettingPasswordType.New, "", "Admin#123", ESettingSigningKeyType.Skip, "", "", ""));
            Assert.Equal(0, manager.UpdateAllSetting(false, null, ESettingPasswordType.Change, "Admin#123", "Other#456", ESettingSigningKeyType.Skip, "", "", ""));
            Assert.Equal("Other#456", (string)firmware.State["adminPassword"]);

            var state = firmware.State;
            state["interfaceVersion"] = "4.0";
            firmware.Save(state);
            Assert.Equal(-1, manager.UpdateAllSetting(false, null, skip, "Other#456", "", ESettingSigningKeyType.Add, "key.pem", "", ""));
            Assert.Equal(0, manager.UpdateAllSetting(false, null, ESettingPasswordType.Clear, "Other#456", "", ESettingSigningKeyType.Skip, "", "", ""));
            Assert.Equal(-1, manager.UpdateAllSetting(false, null, skip, "", "", ESettingSigningKeyType.Add, "key.pem", "", "public.pem"));
            Assert.Equal("", (string)firmware.State["adminPassword"]);
        }
    }
}
