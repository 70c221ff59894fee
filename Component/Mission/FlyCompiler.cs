/*
 * Turns a .fly mission script into a list of fly commands and reports progress through CmpEvent
 * messages. Compile reads the file, strips // comments, splits each line into words and hands them
 * to Parse. Parse looks the keyword up in TokenAdmin, then checks and converts the arguments.
 * Errors are collected for every faulty line before the result is decided, and a successful
 * compile ends with a possible warning and one Info message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Component.Mission
{
    /// <summary>
    /// A message of the compiler; ErrorRow is the 1-based source line, 0 for none.
    /// </summary>
    public class CmpEventArgs
    {
        public enum MsgType
        {
            Info,
            Warn,
            Error
        }

        public CmpEventArgs(MsgType type, string msg, int errorRow)
        {
            Type = type;
            Msg = msg;
            ErrorRow = errorRow;
        }

        public MsgType Type { get; }

        public string Msg { get; }

        public int ErrorRow { get; }
    }

    /// <summary>
    /// Compiles a .fly mission script into fly commands.
    /// </summary>
    public class FlyCompiler
    {
        /// <summary>
        /// Commas count as whitespace, so "GOTO 30, 5" and "GOTO 30 5" give the same words.
        /// </summary>
        private static readonly char[] Separators = { ' ', '\t', ',' };

        /// <summary>
        /// Raised for each Info, Warn and Error message.
        /// </summary>
        public event Action<CmpEventArgs> CmpEvent;

        public TokenAdmin TokenAdmin { get; } = new TokenAdmin();

        /// <summary>
        /// The commands of the last compile, in source order.
        /// </summary>
        public List<FlyCmdItem> CmdList { get; private set; } = new List<FlyCmdItem>();

        /// <summary>
        /// Compiles the file; false when it can't be read or any line has an error.
        /// </summary>
        public bool Compile(string fileName)
        {
            // Replaced at the start, so after a failed compile it holds only the good lines of
            // that run, never the commands of an earlier one.
            CmdList = new List<FlyCmdItem>();
            string[] lines;
            try
            {
                lines = File.ReadAllLines(fileName);
            }
            catch (Exception e) when (e is IOException || e is ArgumentException || e is UnauthorizedAccessException)
            {
                Raise(CmpEventArgs.MsgType.Error, e.Message, 0);
                return false;
            }
            bool ok = true;
            int lastRow = 0;
            // Rows are 1-based to match ErrorRow. A faulty line raises its error and the loop goes
            // on, so every bad line is reported in one run.
            for (int row = 1; row <= lines.Length; row++)
            {
                string line = lines[row - 1];
                // Everything from the first // on is dropped, so a line that is blank or only a
                // comment gives no words and is skipped.
                int comment = line.IndexOf("//", StringComparison.Ordinal);
                string[] parts = (comment < 0 ? line : line.Substring(0, comment)).Split(Separators, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    continue;
                }
                string error = Parse(parts, out FlyCmdItem item);
                if (error != null)
                {
                    Raise(CmpEventArgs.MsgType.Error, error, row);
                    ok = false;
                    continue;
                }
                CmdList.Add(item);
                // Keeps the row of the last command so the end warning points at it. It stays 0
                // when nothing was compiled.
                lastRow = row;
            }
            // Any error ends the compile here, before the end check, so a failed compile raises
            // only Error messages.
            if (!ok)
            {
                return false;
            }
            // An empty mission has no last keyword, so it warns as well.
            string lastKey = CmdList.Count == 0 ? null : TokenAdmin.Get(CmdList[^1].Id).KeyName;
            if (lastKey != "LAND" && lastKey != "RTL")
            {
                Raise(CmpEventArgs.MsgType.Warn, "The mission does not end with LAND or RTL", lastRow);
            }
            Raise(CmpEventArgs.MsgType.Info, $"{CmdList.Count} commands compiled", 0);
            return true;
        }

        /// <summary>
        /// Parses one command line; gives the error, or null.
        /// </summary>
        private string Parse(string[] parts, out FlyCmdItem item)
        {
            item = null;
            Token token = TokenAdmin.Find(parts[0]);
            if (token == null)
            {
                return $"Unknown command '{parts[0]}'";
            }
            // The count must match exactly: a bare HOVER is an error, and so is TAKEOFF 10 20.
            if (parts.Length - 1 != token.ArgCount)
            {
                return $"{token.KeyName} takes {token.ArgCount} arguments, not {parts.Length - 1}";
            }
            // Arguments 1 and 2 fill whole, and 3 and 4 fill real. Slots a command doesn't use
            // stay 0, so TAKEOFF 30 gives P1 30, P2 0 and two zero floats.
            ushort[] whole = new ushort[2];
            float[] real = new float[2];
            for (int i = 0; i < token.ArgCount; i++)
            {
                string arg = parts[i + 1];
                // NumberStyles.None takes digits only, so signs, decimals and values above 65535
                // fail. Floats are read in the invariant culture, so "30.5" reads the same under
                // any locale, and NaN or infinity are refused.
                bool valid = i < 2
                    ? ushort.TryParse(arg, NumberStyles.None, CultureInfo.InvariantCulture, out whole[i])
                    : float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out real[i - 2]) && float.IsFinite(real[i - 2]);
                if (!valid)
                {
                    return $"Argument {i + 1} '{arg}' is not a number in range";
                }
            }
            item = new FlyCmdItem(token.Id, whole[0], whole[1], new FlyFloat(real[0]), new FlyFloat(real[1]));
            return null;
        }

        private void Raise(CmpEventArgs.MsgType type, string msg, int row)
        {
            CmpEvent?.Invoke(new CmpEventArgs(type, msg, row));
        }
    }
}
