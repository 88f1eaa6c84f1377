using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ShellTests : GameTest
    {
        [Fact]
        public void J01_BootReachesMainMenu()
        {
            var menu = BootToMainMenu();
            Assert.NotNull(menu);
            Assert.Equal(WindowName.MAIN_WINDOW, Window);
            var preload = Find<Preload>();
            Assert.Equal("DontDestroyOnLoad", preload.gameObject.scene.name);
            Assert.True(Logged("[scene] Main loaded"));
            Assert.True(Logged("FLURRY: Event Common.Launch"));
            NoErrors();
        }
    }
}
