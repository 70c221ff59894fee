/*
 * Checks FlyCompiler end to end: each test writes a source text to a temporary file, compiles it,
 * and inspects CmdList and the messages collected from CmpEvent. The cases are a good mission,
 * several faulty lines, a mission without a LAND or RTL ending, and an unreadable path.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Component.Mission;
using Component.Share;
using Xunit;

namespace Tests
{
    public class FlyCompilerTests
    {
        private readonly FlyCompiler _compiler = new FlyCompiler();
        private readonly List<CmpEventArgs> _messages = new List<CmpEventArgs>();

        public FlyCompilerTests()
        {
            // Every message is kept in order, so tests can check types and rows.
            _compiler.CmpEvent += _messages.Add;
        }

        private bool Compile(string source)
        {
            // The file is deleted in finally even when Compile throws.
            string file = Path.GetTempFileName();
            File.WriteAllText(file, source);
            try
            {
                return _compiler.Compile(file);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void GoodMissionCompilesToCommands()
        {
            // Under a German culture the decimal separator is a comma, so passing here shows that
            // float arguments are read with the invariant culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Assert.True(Compile("// survey\ntakeoff 30\n\nGoTo 30, 5, 30.5, 121.25\nHOVER\t10 // wait\nLand\n"));

            Assert.Equal(new[] { "TAKEOFF", "GOTO", "HOVER", "LAND" }, _compiler.CmdList.Select(c => _compiler.TokenAdmin.Get(c.Id).KeyName));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, _compiler.CmdList.Select(c => c.Id));
            FlyCmdItem go = _compiler.CmdList[1];
            Assert.Equal((30, 5), (go.P1, go.P2));
            // 30.5 is the float 0x41F40000, and its bytes are written little-endian. Likewise
            // 121.25 is 0x42F28000.
            Assert.Equal("00 00 F4 41", DataUtils.HexStr(go.P3.Bytes, 4));
            Assert.Equal("00 80 F2 42", DataUtils.HexStr(go.P4.Bytes, 4));
            // HOVER takes one argument, so its P2 stays 0.
            Assert.Equal((10, 0), (_compiler.CmdList[2].P1, _compiler.CmdList[2].P2));
            Assert.Equal(CmpEventArgs.MsgType.Info, Assert.Single(_messages).Type);
        }

        [Fact]
        public void EachFaultyLineGetsAnError()
        {
            // Row 2 has an unknown keyword, row 3 lacks HOVER's argument, row 4 has a word where a
            // number goes, and row 5 exceeds 65535. Rows 1 and 6 are fine.
            Assert.False(Compile("TAKEOFF 10\nFLY 3\nHOVER\nGOTO 1 2 north 4\nTAKEOFF 70000\nLAND\n"));

            Assert.All(_messages, m => Assert.Equal(CmpEventArgs.MsgType.Error, m.Type));
            Assert.Equal(new[] { 2, 3, 4, 5 }, _messages.Select(m => m.ErrorRow));
        }

        [Fact]
        public void MissionNotEndingWithLandOrRtlWarns()
        {
            Assert.True(Compile("TAKEOFF 10\nHOVER 5\n"));

            Assert.Equal(2, _messages.Single(m => m.Type == CmpEventArgs.MsgType.Warn).ErrorRow);
        }

        [Fact]
        public void UnreadableFileIsOneError()
        {
            // An empty path makes File.ReadAllLines throw, and the throw comes back as a single
            // Error message.
            Assert.False(_compiler.Compile(""));

            Assert.Equal(CmpEventArgs.MsgType.Error, Assert.Single(_messages).Type);
        }
    }
}
