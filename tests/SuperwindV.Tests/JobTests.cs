using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GTA.Native;
using ScriptHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SuperwindV.Tests
{
    public class JobTests
    {
        [Fact]
        public void MenuKeyShowsTheMenu()
        {
            Program.BuildWorld();
            Program.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SuperwindV.dll"));
            Program.Press(Keys.F7);
            var texts = Function.Drawn.Where(d => d.Kind == "text").Select(d => d.Text).ToList();
            Assert.Contains("SuperwindV", texts);
            Assert.Contains("Reload Config", texts);
            Assert.Contains("1/8", texts);
        }
    }
}
